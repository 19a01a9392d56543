/*
 * Bundles one material with the material-type and supplier lists sent with it in a single JSON
 * object. FromJson and ToJson both use the local Converter settings, and ToJson is a plain static
 * method called on the class, not an extension.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Acr.UserDialogs;
using PrisaRelWAPPClientePedido;
using PrisaRelWAPPClientePedidoDesglose;
using PrisaRelWAPPMateriales;
using PrisaRelWAPPProveedores;
using PrisaRelWAPPTipoMaterial;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelMaterialesConsultaDatosModel
{
    public class MaterialesConsultaDatosModel
    {
        [JsonProperty("material")]
        public WAPPMaterialesModel material { get; set; }

        /// <summary>
        /// Null when the JSON lacks the key or sends null; an empty JSON array yields an empty
        /// list.
        /// </summary>
        [JsonProperty("tipos")]
        public List<WAPPTipoMaterialModel> tipos { get; set; }
        [JsonProperty("proveedores")]
        public List<WAPPProveedorModel> proveedores { get; set; }

        public static MaterialesConsultaDatosModel FromJson(string json) => JsonConvert.DeserializeObject<MaterialesConsultaDatosModel>(json, Converter.Settings);

        public static string ToJson(MaterialesConsultaDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Because null values are ignored, ToJson leaves out a null material or list entirely
        /// instead of writing null.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter
                {
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }
}
