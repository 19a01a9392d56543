/*
 * Plain mutable record holding a product's id, name, family and optional ordering number.
 */
namespace PrisaRel.Paginas.Traspasos
{
    public class ItemProducto
    {
        public int Id { get; set; }
        public string producto { get; set; }
        public string familia { get; set; }
        public int? orden { get; set; }

    }
}
