/*
 * Plain mutable holder for an action's id, description, flow id, type code and type text.
 */
namespace PrisaRel.Paginas.Acciones
{
    public class ItemAccion
    {
        public int IdAccion { get; set; }
        public string Descripcion { get; set; }
        public int IdFlujo { get; set; }
        public string Tipo { get; set; }
        public string TipoDescripcion { get; set; }
    }
}
