/*
 * Reads and writes JSON arrays of WDesgloseFacturaIvaModel rows, each a set of nullable decimal
 * totals keyed by an invoice id and an integer Tipo. Parsing sits on a WAPPGastosModel partial
 * class and writing on a Serialize extension. Both use the Converter.Settings defined here.
 */
namespace PrisaRelWFacturaDesgloseIvaModel {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;

    public partial class WDesgloseFacturaIvaModel
    {
        [JsonProperty("TotalIva")]
        public decimal? TotalIva { get; set; }

        [JsonProperty("TotalLinea")]
        public decimal? TotalLinea { get; set; }

        [JsonProperty("TotalBaseImponible")]
        public decimal? TotalBaseImponible { get; set; }

        [JsonProperty("RecargoEquivalencia")]
        public decimal? RecargoEquivalencia { get; set; }

        /// <summary>
        /// IdFactura and Tipo are non-nullable and read as 0 when the key is absent or null.
        /// </summary>
        [JsonProperty("IdFactura")]
        public int IdFactura { get; set; }

        [JsonProperty("Tipo")]
        public int Tipo { get; set; }

        [JsonProperty("TipoRecargo")]
        public decimal? TipoRecargo { get; set; }
    }
    public partial class WAPPGastosModel
    {
        public static WDesgloseFacturaIvaModel[] FromJson(string json) => JsonConvert.DeserializeObject<WDesgloseFacturaIvaModel[]>(json, PrisaRelWFacturaDesgloseIvaModel.Converter.Settings);
    }

    public static partial class Serialize
    {
        public static string ToJson(this WDesgloseFacturaIvaModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWFacturaDesgloseIvaModel.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// No date properties exist in this model, so the ISO converter has nothing to convert. The
        /// null rule still drops null totals from the output.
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
