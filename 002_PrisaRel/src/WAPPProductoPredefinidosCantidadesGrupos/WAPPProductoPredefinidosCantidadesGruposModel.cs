/*
 * Holds one entry from JSON with Tipo and Producto as text and an integer Cantidad, matched by the
 * keys in the attributes.
 */
using PrisaRelWAPPUsuarioPermiso;
using Newtonsoft.Json;
using System.Net.Http;

namespace WAPPProductoPredefinidosCantidadesGrupos
{
    public partial class WAPPProductoPredefinidosCantidadesGruposModel
    {
        [JsonProperty("Tipo")]
        public string Tipo { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }
    }
}
