/*
 * Holds one JSON entry made of just an integer Id and a Nombre string.
 */
using Newtonsoft.Json;
using System.Net.Http;

namespace PrisaRelWAPPProveedores
{
    public partial class WAPPProveedorModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }
    }
}
