using System.Collections.Generic;
using System.Threading.Tasks;
using PrisaRel.ClienteVentaConsulta;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    /// <summary>
    /// A page of a client's ticket as ClientePage's shared steps use it: ClientePage (a sale) and
    /// Devolucion.DevolucionPage (a return) hold this state and controls of the same names, which the steps find by name.
    /// The page members are Page's own.
    /// </summary>
    interface IPaginaAlbaran
    {
        AccionesTrabajadorModel accion { get; set; }
        string ticket { get; set; }
        ClientesModel cliente { get; set; }
        ClienteVentaConsultaModel ventas { get; set; }
        List<ItemVenta> items { get; set; }
        List<ItemProducto> itemsProductos { get; set; }
        decimal total { get; set; }
        bool modificable { get; set; }

        /// <summary>Loads the ticket again (the page's own request) and shows it.</summary>
        void inicializar();

        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        INavigation Navigation { get; }
        object FindByName(string name);
    }
}
