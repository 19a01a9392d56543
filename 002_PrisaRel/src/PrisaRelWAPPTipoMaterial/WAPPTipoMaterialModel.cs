/*
 * Holds one JSON entry of an integer Id and a Nombre, matched by the keys in the attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTipoMaterial
{
    public partial class WAPPTipoMaterialModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }
    }
}
