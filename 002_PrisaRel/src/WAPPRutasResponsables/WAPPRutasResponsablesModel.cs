/*
 * Holds one row from JSON: route and employee ids, a separate IdTrabajador with its own Trabajador
 * name, a DiaSemana string and two active flags, ActivoRutaResponsable and ActivoRuta, read
 * independently of each other.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WAPPRutasResponsables
{
    public partial class WAPPRutasResponsablesModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdRuta")]
        public int IdRuta { get; set; }

        [JsonProperty("IdEmpleado")]
        public int IdEmpleado { get; set; }

        [JsonProperty("ActivoRutaResponsable")]
        public bool ActivoRutaResponsable { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }

        /// <summary>
        /// Kept as text, with no day-of-week parsing here.
        /// </summary>
        [JsonProperty("DiaSemana")]
        public string DiaSemana { get; set; }

        [JsonProperty("ActivoRuta")]
        public bool ActivoRuta { get; set; }

        [JsonProperty("Trabajador")]
        public string Trabajador { get; set; }
    }
}
