/*
 * Models a JSON payload of warehouse, product and supplier lists, read and written by static
 * helpers that pass Converter.Settings to Json.NET.
 */
namespace PrisaRelEntradaConsultaDatosModel
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class EntradaConsultaDatosModel
    {
        [JsonProperty("almacenes")]
        public List<PrisaRelWAPPAlmacen.WAPPAlmacenModel> almacenes { get; set; }

        [JsonProperty("productos")]
        public List<PrisaRelWAPPProductos.WAPPProductosModel> productos { get; set; }

        [JsonProperty("proveedores")]
        public List<PrisaRelWAPPProveedores.WAPPProveedorModel> proveedores { get; set; }

        /// <summary>
        /// A JSON null payload yields null, and any list missing from the input stays null.
        /// </summary>
        public static EntradaConsultaDatosModel FromJson(string json) => JsonConvert.DeserializeObject<EntradaConsultaDatosModel>(json, Converter.Settings);

        public static string ToJson(EntradaConsultaDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

}
