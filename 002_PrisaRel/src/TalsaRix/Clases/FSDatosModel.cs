/*
 * Groups a client id, a ticket string and a worker id.
 */
namespace TalsaRix.Clases
{
    public class FSDatosModel
    {
        public int idCliente { get; set; }
        public string ticket { get; set; }
        public int idTrabajador { get; set; }
    }
}
