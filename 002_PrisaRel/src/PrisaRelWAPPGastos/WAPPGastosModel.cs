/*
 * Holds one expense record from JSON: numeric ids next to free-text fields, a double price, two
 * timestamps with offsets and optional vehicle data.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPGastos
{
    public partial class WAPPGastosModel
    {
        [JsonProperty("Gasto")]
         public string Gasto { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Apellidos")]
        public string Apellidos { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdTipoGasto")]
        public int IdTipoGasto { get; set; }

        [JsonProperty("Precio")]
        public double Precio { get; set; }

        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }

        [JsonProperty("IdEmpleado")]
        public int IdEmpleado { get; set; }

        [JsonProperty("Observaciones")]
        public string Observaciones { get; set; }

        /// <summary>
        /// IdVehiculo and Kilometros are nullable, so a record without them reads as null rather
        /// than 0 and is written without these keys.
        /// </summary>
        [JsonProperty("IdVehiculo")]
        public int? IdVehiculo { get; set; }

        [JsonProperty("Kilometros")]
        public int? Kilometros { get; set; }

        /// <summary>
        /// A missing FechaAlta leaves DateTimeOffset's default value, not the current time.
        /// </summary>
        [JsonProperty("FechaAlta")]
        public DateTimeOffset FechaAlta { get; set; }

        [JsonProperty("Vehiculo")]
        public string Vehiculo { get; set; }
    }

}
