/*
 * Plain mutable record for one transfer row: an id plus product, warehouse, quantity, availability
 * and action text.
 */
namespace PrisaRel.Paginas.Traspasos
{
    public class ItemTraspaso
    {
        public int Id { get; set; }
        public string TraspasoProducto { get; set; }
        public string TraspasoAlmacen { get; set; }
        /// <summary>
        /// Quantity is stored as text, not as a number.
        /// </summary>
        public string TraspasoCantidad { get; set; }
        public string TraspasoDisponible { get; set; }
        public string TraspasoAccion { get; set; }
    }
}
