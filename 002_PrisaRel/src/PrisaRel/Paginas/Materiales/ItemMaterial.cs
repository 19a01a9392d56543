/*
 * Holds one material entry as plain settable properties, with no logic of its own.
 */
namespace PrisaRel.Paginas.Materiales
{
    public class ItemMaterial
    {           
        //Properties para mostrar en el Label del Listview
        public int Id { get; set; }
        public string TipoMaterial { get; set; }
        public string EstadoMaterial { get; set; }
        public string Ocupado { get; set; }
        public string EstadoAbrv { get; set; }

        public string NSerie { get; set; }
        public string IdNFC { get; set; }
        /// <summary>
        /// Nullable, so unlike Id this can be left without a value.
        /// </summary>
        public int? IdCliente { get; set; }
        public string Nombre { get; set; }      
    }
}
