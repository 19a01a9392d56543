/*
 * Three plain data holders, each pairing an integer Id with a Nombre; only ItemProducto also
 * carries an optional orden.
 */
namespace PrisaRel.Paginas.Entrada
{
    public class ItemProveedor
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }

    public class ItemProducto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Nullable, so a product can have no orden at all rather than a default of zero.
        /// </summary>
        public int? orden { get; set; }
    }

    public class ItemAlmacen
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }



}
