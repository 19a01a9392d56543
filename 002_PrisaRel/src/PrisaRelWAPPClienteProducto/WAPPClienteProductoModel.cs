/*
 * Reads and writes JSON arrays of WAPPClienteProductoModel rows, each linking IdCliente to
 * IdProducto with Precio, Comision, IVA and recargo amounts plus display strings. FromJson and the
 * ToJson extension both use this namespace's Converter.Settings. A missing value-type member reads
 * as its default, so an absent price or tax figure becomes 0.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClienteProducto
{
    public partial class WAPPClienteProductoModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        /// <summary>
        /// Precio and the other decimal members read JSON numbers exactly, so 19.99 stays 19.99;
        /// Comision is a double, so 0.1 is held as the nearest binary value.
        /// </summary>
        [JsonProperty("Precio")]
        public decimal Precio { get; set; }

        [JsonProperty("Comision")]
        public double Comision { get; set; }

        [JsonProperty("IdComision")]
        public int IdComision { get; set; }

        [JsonProperty("IvaIncluido")]
        public bool IvaIncluido { get; set; }

        [JsonProperty("Concepto")]
        public string Concepto { get; set; }

        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Familia")]
        public string Familia { get; set; }

        [JsonProperty("TipoComision")]
        public string TipoComision { get; set; }

        /// <summary>
        /// TipoIva is an int while TipoRecargo is a decimal, so only TipoRecargo can hold a
        /// fractional rate.
        /// </summary>
        [JsonProperty("TipoIva")]
        public int TipoIva { get; set; }

        [JsonProperty("BaseImponible")]
        public decimal BaseImponible { get; set; }

        [JsonProperty("TotalRecargo")]
        public decimal TotalRecargo { get; set; }

        [JsonProperty("IVA")]
        public decimal IVA { get; set; }

        [JsonProperty("PrecioSinRecargo")]
        public decimal PrecioSinRecargo { get; set; }

        [JsonProperty("TipoRecargo")]
        public decimal TipoRecargo { get; set; }

        /// <summary>
        /// Orden is nullable: an absent or null Orden stays null rather than 0, and ToJson leaves
        /// the key out.
        /// </summary>
        [JsonProperty("Orden", NullValueHandling = NullValueHandling.Ignore)]
        public int? Orden { get; set; }
    }

    public partial class WAPPClienteProductoModel
    {
        public static WAPPClienteProductoModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClienteProductoModel[]>(json, PrisaRelWAPPClienteProducto.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClienteProductoModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPClienteProducto.Converter.Settings);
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
