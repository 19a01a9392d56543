/*
 * Holds one pending line from JSON that ties a client, a product, employees and several status ids
 * to quantities and prices. Quantities are whole numbers and money is decimal, so values such as
 * 0.10 are kept exactly.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPPendientes
{
    public partial class WAPPPendientesModel
    {
        [JsonProperty("Cliente")]
        public string Cliente { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdFlujo")]
        public int IdFlujo { get; set; }

        [JsonProperty("Descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("IdEstadoAlbaran")]
        public int IdEstadoAlbaran { get; set; }

        /// <summary>
        /// A line without this date reads as null and is written without the key, unlike Fecha,
        /// which falls back to its default value.
        /// </summary>
        [JsonProperty("FechaCobro")]
        public DateTimeOffset? FechaCobro { get; set; }

        [JsonProperty("IdTrabajadorDescarga")]
        public int IdTrabajadorDescarga { get; set; }

        [JsonProperty("Empleado")]
        public string Empleado { get; set; }

        [JsonProperty("EmpleadoCobro")]
        public string EmpleadoCobro { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("PrecioCompraUnidad")]
        public decimal PrecioCompraUnidad { get; set; }

        /// <summary>
        /// Read as sent. Nothing here checks it against Cantidad times PrecioCompraUnidad, so 3
        /// units at 2.50 need not give 7.50.
        /// </summary>
        [JsonProperty("TotalLinea")]
        public decimal TotalLinea { get; set; }

        [JsonProperty("Ticket")]
        public string Ticket { get; set; }

        [JsonProperty("FechaMovil")]
        public DateTimeOffset? FechaMovil { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }
    }
}
