/*
 * Reads and writes JSON arrays of WAPPAlmacenEstadoActualModel rows, each joining IdProducto and
 * IdAlmacen with their display strings, an int StockActual and an active flag. FromJson and the
 * ToJson extension share this namespace's Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPAlmacenEstadoActual
{
    public partial class WAPPAlmacenEstadoActualModel
    {
        /// <summary>
        /// A missing or null StockActual reads as 0, which can't be told apart from a real zero.
        /// </summary>
        [JsonProperty("StockActual")]
        public int StockActual { get; set; }

        [JsonProperty("Almacen")]
        public string Almacen { get; set; }

        [JsonProperty("TipoAlmacen")]
        public string TipoAlmacen { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        [JsonProperty("IdAlmacen")]
        public int IdAlmacen { get; set; }
    }

    public partial class WAPPAlmacenEstadoActualModel
    {
        public static WAPPAlmacenEstadoActualModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPAlmacenEstadoActualModel[]>(json, PrisaRelWAPPAlmacenEstadoActual.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPAlmacenEstadoActualModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPAlmacenEstadoActual.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Writing never drops StockActual, Id, IdProducto, IdAlmacen or Activo, because value
        /// types are never null; only the three strings can be omitted.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
