/*
 * Reads and writes JSON arrays of WAPPClientePedidoDesgloseModel lines, each tied to a parent row
 * by IdClientePedido and carrying a Nombre plus an optional Cantidad and IdProducto. Both
 * directions go through FromJson and ToJson with this namespace's Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClientePedidoDesglose
{
    public partial class WAPPClientePedidoDesgloseModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdClientePedido")]
        public int IdClientePedido { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        /// <summary>
        /// Cantidad and IdProducto are nullable, so a line holding only a Nombre reads with both
        /// null instead of 0 and is written back without those keys; for example
        /// {"Id":1,"IdClientePedido":7,"Nombre":"x"} round-trips unchanged.
        /// </summary>
        [JsonProperty("Cantidad", NullValueHandling = NullValueHandling.Ignore)]
        public int? Cantidad { get; set; }

        [JsonProperty("IdProducto", NullValueHandling = NullValueHandling.Ignore)]
        public int? IdProducto { get; set; }
    }

    public partial class WAPPClientePedidoDesgloseModel
    {
        public static WAPPClientePedidoDesgloseModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClientePedidoDesgloseModel[]>(json, PrisaRelWAPPClientePedidoDesglose.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClientePedidoDesgloseModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPClientePedidoDesglose.Converter.Settings);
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
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
