/*
 * Holds one product row from JSON: several integer ids, Comision and RecargoEquivalencia as
 * doubles, an Activo flag and an optional Orden.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPProductos
{
    public partial class WAPPProductosModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("IdTipoIva")]
        public int IdTipoIva { get; set; }

        [JsonProperty("IdComision")]
        public int IdComision { get; set; }

        [JsonProperty("Comision")]
        public double Comision { get; set; }

        [JsonProperty("Tipo")]
        public int Tipo { get; set; }

        [JsonProperty("Concepto")]
        public string Concepto { get; set; }

        [JsonProperty("RecargoEquivalencia")]
        public double RecargoEquivalencia { get; set; }

        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("Familia")]
        public string Familia { get; set; }

        /// <summary>
        /// Nullable, so a product without Orden stays null and is omitted when written, rather than
        /// becoming 0.
        /// </summary>
        [JsonProperty("Orden")]
        public int? Orden { get; set; }
    }
}
