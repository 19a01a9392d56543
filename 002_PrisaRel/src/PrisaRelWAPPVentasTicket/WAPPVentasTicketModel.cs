/*
 * Parses and writes JSON arrays of WAPPVentasTicketModel rows, each holding dates, quantities,
 * prices, customer and worker ids, and several optional fields. FromJson and ToJson both go
 * through this namespace's own Converter.Settings. Its ISO converter governs how DateTime values
 * are read and written. Its null rule decides how absent optional fields behave in both
 * directions.
 */
namespace PrisaRelWAPPVentasTicket {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;

    public partial class WAPPVentasTicketModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Non-nullable, so with no Fecha key the value stays DateTime.MinValue. An ISO string
        /// without an offset is taken as UTC by the converter.
        /// </summary>
        [JsonProperty("Fecha")]
        public DateTime Fecha { get; set; }

        [JsonProperty("FechaAlta")]
        public DateTime FechaAlta { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("Ticket")]
        public string Ticket { get; set; }

        /// <summary>
        /// TotalLinea and PrecioCompraUnidad are double, unlike the decimal Distancia below, so
        /// arithmetic that mixes them needs an explicit cast.
        /// </summary>
        [JsonProperty("TotalLinea")]
        public double TotalLinea { get; set; }

        [JsonProperty("PrecioCompraUnidad")]
        public double PrecioCompraUnidad { get; set; }

        [JsonProperty("Descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdEstadoAlbaran")]
        public int IdEstadoAlbaran { get; set; }

        [JsonProperty("Cliente")]
        public string Cliente { get; set; }

        [JsonProperty("IdTrabajadorDescarga")]
        public int IdTrabajadorDescarga { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        [JsonProperty("CantidadPendiente")]
        public int CantidadPendiente { get; set; }

        [JsonProperty("ConceptoProducto")]
        public string ConceptoProducto { get; set; }

        /// <summary>
        /// Nullable fields such as this one become null when the key is absent or null. When they
        /// are null, ToJson leaves them out of its output.
        /// </summary>
        [JsonProperty("ImpresionPrecioAlbaran")]
        public bool? ImpresionPrecioAlbaran { get; set; }

        [JsonProperty("NombreTrabajador")]
        public string NombreTrabajador { get; set; }

        /// <summary>
        /// TimeSpan is not handled by the ISO date converter, so Json.NET's default reading applies
        /// and expects a string such as "08:30:00".
        /// </summary>
        [JsonProperty("Hora")]
        public TimeSpan? Hora { get; set; }

        [JsonProperty("Distancia")]
        public decimal? Distancia { get; set; }

        [JsonProperty("IdFacturaDesglose")]
        public int? IdFacturaDesglose { get; set; }
    }

    public partial class WAPPVentasTicketModel
    {
        /// <summary>
        /// The JSON text null yields a null array, and a top-level object instead of an array
        /// throws.
        /// </summary>
        public static WAPPVentasTicketModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPVentasTicketModel[]>(json, PrisaRelWAPPVentasTicket.Converter.Settings);
    }

    public static partial class Serialize
    {
        public static string ToJson(this WAPPVentasTicketModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPVentasTicket.Converter.Settings);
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
