/*
 * Maps arrays of stock records between JSON and objects with the local Converter settings. Each
 * record carries quantities, unit and line prices, tax fields, several dates, coordinates as text
 * and optional links to a client, warehouses, an invoice line and a collecting employee. Nullable
 * members stay null when absent and are omitted on output. Plain value members fall back to their
 * defaults and are always written.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace PrisaRelStock
{
    public class StockModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdFlujo")]
        public int IdFlujo { get; set; }

        /// <summary>
        /// Non-nullable, so a missing or null date leaves DateTimeOffset.MinValue, and ToJson then
        /// writes that value instead of omitting it.
        /// </summary>
        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }

        /// <summary>
        /// Nullable ids stay null when absent and are left out of ToJson output, unlike the plain
        /// ints, which are written even as 0.
        /// </summary>
        [JsonProperty("IdCliente")]
        public int? IdCliente { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("IdTrabajadorDescarga")]
        public int IdTrabajadorDescarga { get; set; }

        /// <summary>
        /// Money fields use decimal, so a JSON amount like 12.10 keeps its exact decimal digits
        /// instead of being rounded to a binary fraction.
        /// </summary>
        [JsonProperty("PrecioCompraUnidad")]
        public decimal PrecioCompraUnidad { get; set; }

        [JsonProperty("IdProveedor")]
        public int IdProveedor { get; set; }

        [JsonProperty("Albaran")]
        public string Albaran { get; set; }

        [JsonProperty("IdEstadoAlbaran")]
        public int IdEstadoAlbaran { get; set; }

        [JsonProperty("CobradoEmpleado")]
        public bool CobradoEmpleado { get; set; }

        [JsonProperty("Facturado")]
        public bool Facturado { get; set; }

        /// <summary>
        /// Nullable, unlike FechaCobroEmpleado below, so this date can be absent without falling
        /// back to MinValue.
        /// </summary>
        [JsonProperty("FechaCobro")]
        public DateTimeOffset? FechaCobro { get; set; }

        [JsonProperty("TotalLinea")]
        public decimal TotalLinea { get; set; }

        [JsonProperty("FechaCobroEmpleado")]
        public DateTimeOffset FechaCobroEmpleado { get; set; }

        [JsonProperty("IdEmpleadoCobro")]
        public int? IdEmpleadoCobro { get; set; }

        [JsonProperty("FechaAlta")]
        public DateTimeOffset FechaAlta { get; set; }
        [JsonProperty("IdFacturaDesglose")]
        public int? IdFacturaDesglose { get; set; }

        [JsonProperty("Ticket")]
        public string Ticket { get; set; }

        [JsonProperty("FechaMovil")]
        public DateTimeOffset FechaMovil { get; set; }

        [JsonProperty("Trazabilidad")]
        public string Trazabilidad { get; set; }

        [JsonProperty("IdTrazabilidad")]
        public int IdTrazabilidad { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        [JsonProperty("IdAlmacen")]
        public int? IdAlmacen { get; set; }

        /// <summary>
        /// Read exactly as sent; nothing in this class relates CantidadUsada or CantidadDisponible
        /// to Cantidad.
        /// </summary>
        [JsonProperty("CantidadUsada")]
        public int CantidadUsada { get; set; }

        [JsonProperty("CantidadDisponible")]
        public int CantidadDisponible { get; set; }

        [JsonProperty("IdAlmacenOrigen")]
        public int? IdAlmacenOrigen { get; set; }

        [JsonProperty("Latitud")]
        public string Latitud { get; set; }

        [JsonProperty("Longitud")]
        public string Longitud { get; set; }

        [JsonProperty("BaseImponible")]
        public decimal BaseImponible { get; set; }

        [JsonProperty("IdTipoIva")]
        public int IdTipoIva { get; set; }

        [JsonProperty("RecargoEquivalencia")]
        public decimal RecargoEquivalencia { get; set; }

        [JsonProperty("TotalLineaSinRecargo")]
        public decimal TotalLineaSinRecargo { get; set; }

        /// <summary>
        /// Expects a top-level JSON array, and a single object makes deserialization throw.
        /// </summary>
        public static StockModel[] FromJson(string json) => JsonConvert.DeserializeObject<StockModel[]>(json, Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this StockModel[] self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
                    // An offset-less timestamp gets offset +00:00 here, so its clock time is kept
                    // as UTC rather than shifted from local time.
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }
}
