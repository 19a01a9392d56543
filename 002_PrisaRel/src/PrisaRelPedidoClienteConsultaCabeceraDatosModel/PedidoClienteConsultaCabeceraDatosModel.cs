/*
 * Reads a JSON array of id and description pairs and writes a single pair back, both through the
 * local Converter settings.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using PrisaRelWAPPClientePedido;
using PrisaRelWAPPClientePedidoDesglose;
using PrisaRelWAPPMateriales;
using PrisaRelWAPPProveedores;
using PrisaRelWAPPTipoMaterial;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelPedidoClienteConsultaCabeceraDatosModel
{
    public class PedidoClienteConsultaCabeceraDatosModel
    {
        /// <summary>
        /// The JSON key is "Id" while the property is lowercase id; output always uses "Id", and
        /// Json.NET's reading also accepts a key that differs only in case.
        /// </summary>
        [JsonProperty("Id")]
        public int id { get; set; }

        [JsonProperty("descripcion")]
        public string descripcion { get; set; }

        /// <summary>
        /// Throws if the top-level JSON is an object rather than an array; a JSON null returns
        /// null.
        /// </summary>
        public static PedidoClienteConsultaCabeceraDatosModel[] FromJson(string json) => JsonConvert.DeserializeObject<PedidoClienteConsultaCabeceraDatosModel[]>(json, Converter.Settings);

        public static string ToJson(PedidoClienteConsultaCabeceraDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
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
