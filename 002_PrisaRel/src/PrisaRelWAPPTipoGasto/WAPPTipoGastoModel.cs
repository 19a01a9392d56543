/*
 * Holds one JSON entry of an Id, a Nombre and a Precio. Precio is a double, so a missing price
 * reads as 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTipoGasto
{
    public partial class WAPPTipoGastoModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Precio")]
        public double Precio { get; set; }
    }
}
