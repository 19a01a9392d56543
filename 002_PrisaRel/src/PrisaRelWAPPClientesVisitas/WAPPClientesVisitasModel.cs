/*
 * Holds one visit record as exchanged in JSON, pairing the position taken at the visit with the
 * client's stored position. Each attribute fixes the JSON key, so the keys, not the property
 * names, decide the wire format.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClientesVisitas
{
    public partial class WAPPClientesVisitasModel
    {
        [JsonProperty("Empleado")]
        public string Empleado { get; set; }

        [JsonProperty("FechaVisita")]
        public DateTime FechaVisita { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdEmpleado")]
        public int IdEmpleado { get; set; }

        [JsonProperty("isNFC")]
        public bool isNFC { get; set; }

        /// <summary>
        /// Coordinates are kept as text, so no numeric parsing or rounding happens when they are
        /// read.
        /// </summary>
        [JsonProperty("Latitud")]
        public string Latitud { get; set; }

        [JsonProperty("LatitudCliente")]
        public string LatitudCliente { get; set; }

        [JsonProperty("Longitud")]
        public string Longitud { get; set; }

        /// <summary>
        /// Written and matched as "LongitudCliente", whatever the casing of the property itself.
        /// </summary>
        [JsonProperty("LongitudCliente")]
        public string Longitudcliente { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }
    }
}
