/*
 * Maps JSON arrays of WDesgloseFacturaModel rows, which carry decimal amounts plus optional totals
 * and tax fields, to objects and back. Parsing is reached through WAPPGastosModel.FromJson in this
 * namespace rather than through the model type. Writing is a ToJson extension on the model array.
 * Both use this namespace's Converter.Settings.
 */
namespace PrisaRelWDesgloseModel {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;

    public partial class WDesgloseFacturaModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdFactura")]
        public int IdFactura { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        /// <summary>
        /// Amounts are decimal, so a value such as 0.1 keeps its exact base-10 digits when read and
        /// written.
        /// </summary>
        [JsonProperty("Precio")]
        public decimal Precio { get; set; }

        [JsonProperty("BaseImponible")]
        public decimal BaseImponible { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        /// <summary>
        /// Optional totals are nullable: a null or missing value in the JSON gives null, and a null
        /// value is omitted when serialized.
        /// </summary>
        [JsonProperty("TotalIva")]
        public decimal? TotalIva { get; set; }

        [JsonProperty("TotalLinea")]
        public decimal? TotalLinea { get; set; }

        [JsonProperty("Tipo")]
        public int Tipo { get; set; }

        [JsonProperty("Concepto")]
        public string Concepto { get; set; }

        [JsonProperty("RecargoEquivalencia")]
        public decimal? RecargoEquivalencia { get; set; }

        [JsonProperty("IdTipoIva")]
        public int? IdTipoIva { get; set; }

        [JsonProperty("ConceptoProducto")]
        public string ConceptoProducto { get; set; }

        [JsonProperty("CodigoArticulo")]
        public string CodigoArticulo { get; set; }

        /// <summary>
        /// Bound by its exact key "Expr1", so renaming the property keeps the JSON name as long as
        /// the attribute stays.
        /// </summary>
        [JsonProperty("Expr1")]
        public int Expr1 { get; set; }

        [JsonProperty("IdDesglose")]
        public int? IdDesglose { get; set; }

        [JsonProperty("TipoRecargo")]
        public decimal? TipoRecargo { get; set; }
    }

    public partial class WAPPGastosModel
    {
        /// <summary>
        /// Callers reach this as WAPPGastosModel.FromJson even though it returns
        /// WDesgloseFacturaModel[]. The partial class with that name is a distinct type in each
        /// namespace, so same-named parsers elsewhere do not clash.
        /// </summary>
        public static WDesgloseFacturaModel[] FromJson(string json) => JsonConvert.DeserializeObject<WDesgloseFacturaModel[]>(json, PrisaRelWDesgloseModel.Converter.Settings);
    }

    public static partial class Serialize
    {
        public static string ToJson(this WDesgloseFacturaModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWDesgloseModel.Converter.Settings);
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
