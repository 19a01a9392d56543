/*
 * Converts JSON arrays of WFacturasVFModel records to objects and back; each record combines an
 * invoice number, dates and totals with name, address and NIF fields. Parsing goes through
 * WAPPGastosModel.FromJson in this nested namespace, and writing through the ToJson extension.
 * Both refer to Converter unqualified, which resolves to the class declared in this same
 * namespace.
 */
namespace PrisaRelWFacturasVF.PrisaRelWFacturasVF {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;

    public partial class WFacturasVFModel
    {
        [JsonProperty("Direccion")]
        public string Direccion { get; set; }

        [JsonProperty("CP")]
        public string CP { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("NumFactura")]
        public string NumFactura { get; set; }

        /// <summary>
        /// Nullable dates: a null or missing key gives null, and a string without an offset is
        /// taken as UTC by the ISO converter.
        /// </summary>
        [JsonProperty("FechaFactura")]
        public DateTime? FechaFactura { get; set; }

        [JsonProperty("FechaVencimiento")]
        public DateTime? FechaVencimiento { get; set; }

        [JsonProperty("TotalIva")]
        public decimal? TotalIva { get; set; }

        [JsonProperty("TotalRecargoEquivalencia")]
        public decimal? TotalRecargoEquivalencia { get; set; }

        [JsonProperty("TotalLinea")]
        public decimal? TotalLinea { get; set; }

        /// <summary>
        /// The lower-case key totalBaseImponible is written exactly as given. On input, Json.NET
        /// also accepts other casings of it.
        /// </summary>
        [JsonProperty("totalBaseImponible")]
        public decimal? totalBaseImponible { get; set; }

        [JsonProperty("Poblacion")]
        public string Poblacion { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("Provincia")]
        public string Provincia { get; set; }

        /// <summary>
        /// Nullable flag with three states, where null means the key was absent or null in the
        /// JSON.
        /// </summary>
        [JsonProperty("EsVeriFactu")]
        public bool? EsVeriFactu { get; set; }

        [JsonProperty("TipoFactura")]
        public string TipoFactura { get; set; }

        [JsonProperty("RazonSocial")]
        public string RazonSocial { get; set; }

        [JsonProperty("NIF")]
        public string NIF { get; set; }
    }
    public partial class WAPPGastosModel
    {
        public static WFacturasVFModel[] FromJson(string json) => JsonConvert.DeserializeObject<WFacturasVFModel[]>(json, Converter.Settings);
    }

    public static partial class Serialize
    {
        /// <summary>
        /// Null properties, such as an unset FechaVencimiento, are omitted from the output, so
        /// consumers must treat a missing key as null.
        /// </summary>
        public static string ToJson(this WFacturasVFModel[] self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
