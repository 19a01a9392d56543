/*
 * Holds one material item from JSON: its type and state, each as an id and as text, purchase data,
 * an occupied flag and an optional client link. Fields absent from the JSON keep their defaults,
 * so a missing Ocupado reads as false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPMateriales
{
    public partial class WAPPMaterialesModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdTipoMaterial")]
        public int IdTipoMaterial { get; set; }

        [JsonProperty("NSerie")]
        public string NSerie { get; set; }

        [JsonProperty("FechaCompra")]
        public DateTimeOffset FechaCompra { get; set; }

        [JsonProperty("Precio")]
        public double Precio { get; set; }

        [JsonProperty("IdProveedor")]
        public int IdProveedor { get; set; }

        [JsonProperty("IdEstadoMaterial")]
        public int IdEstadoMaterial { get; set; }

        [JsonProperty("TipoMaterial")]
        public string TipoMaterial { get; set; }

        [JsonProperty("EstadoMaterial")]
        public string EstadoMaterial { get; set; }

        [JsonProperty("Ocupado")]
        public bool Ocupado { get; set; }

        [JsonProperty("IdNFC")]
        public string IdNFC { get; set; }

        /// <summary>
        /// Client ids are nullable. A material with no client reads them as null rather than 0 and
        /// is written without these keys.
        /// </summary>
        [JsonProperty("IdCliente")]
        public int? IdCliente { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("IdClienteMaterial")]
        public int? IdClienteMaterial { get; set; }
    }
}
