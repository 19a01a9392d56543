/*
 * Holds one row from JSON: a product, an action, IdAlmacen and IdAlmacenOrigen each with a name,
 * and three whole-number quantities.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTraspasos
{
    public partial class WAPPTraspasosModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("Descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        [JsonProperty("IdAlmacen")]
        public int IdAlmacen { get; set; }

        /// <summary>
        /// The key is lowercase "almacen", unlike the keys around it. Output uses that spelling,
        /// while reading also accepts other casings because Json.NET falls back to a
        /// case-insensitive match.
        /// </summary>
        [JsonProperty("almacen")]
        public string Almacen { get; set; }

        [JsonProperty("IdAlmacenOrigen")]
        public int IdAlmacenOrigen { get; set; }

        [JsonProperty("AlmacenOrigen")]
        public string AlmacenOrigen { get; set; }

        [JsonProperty("IdTrabajadorDescarga")]
        public int IdTrabajadorDescarga { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("CantidadUsada")]
        public int CantidadUsada { get; set; }

        /// <summary>
        /// Read as sent. Nothing here derives it, so 10 with 4 used need not show 6 available.
        /// </summary>
        [JsonProperty("CantidadDisponible")]
        public int CantidadDisponible { get; set; }
    }
}
