/*
 * Holds one predefined product entry from JSON: Tipo, Producto and Nombre as text, and a
 * whole-number Cantidad that reads as 0 when absent or null.
 */
using PrisaRelWAPPClientesVisitas;
using PrisaRelWAPPPendientes;
using Newtonsoft.Json;
using System.Net.Http;

namespace WAPPClientesProductosPredefinidos
{
    public partial class WAPPClientesProductosPredefinidosModel
    {
        [JsonProperty("Tipo")]
        public string Tipo { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }
    }
}
