/*
 * Holds one pending invoice row from JSON. The charge assignee and the line total are nullable, so
 * a missing or null value stays null instead of becoming zero.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPFacturasPendientes
{
    public partial class WAPPFacturasPendientes
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdEmpleadoAsignadoCobro")]
        public int? IdEmpleadoAsignadoCobro { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        /// <summary>
        /// Decimal keeps amounts such as 0.10 exact, unlike a double.
        /// </summary>
        [JsonProperty("TotalLinea")]
        public decimal? TotalLinea { get; set; }

        [JsonProperty("FechaFactura")]
        public DateTime FechaFactura { get; set; }

        [JsonProperty("NumFactura")]
        public string NumFactura { get; set; }

        [JsonProperty("RazonSocial")]
        public string RazonSocial { get; set; }
    }
}
