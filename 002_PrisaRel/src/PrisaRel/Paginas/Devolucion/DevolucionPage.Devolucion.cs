using System;
using System.Collections.Generic;
using PrisaRel.Api;
using PrisaRel.ClienteVentaConsulta;
using PrisaRel.Paginas.Clientes;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Devolucion
{
    /// <summary>
    /// A client's return on the page's own view: ticket "0" is a new return, a null accion reopens a return ticket (its
    /// action comes with it). The steps are ClientePage's, on this page's controls (the same names): the lines go to Stocks
    /// with the return action (IdAccion 6), whose units the server puts back into the van's warehouse.
    /// </summary>
    public partial class DevolucionPage : ContentPage, IPaginaAlbaran
    {
        int idcliente;

        public AccionesTrabajadorModel accion { get; set; }
        public string ticket { get; set; }
        public ClientesModel cliente { get; set; }
        public ClienteVentaConsultaModel ventas { get; set; }
        public List<Clientes.ItemVenta> items { get; set; } = new List<Clientes.ItemVenta>();
        public List<Clientes.ItemProducto> itemsProductos { get; set; } = new List<Clientes.ItemProducto>();
        public decimal total { get; set; }
        public bool modificable { get; set; }

        public DevolucionPage(int idCliente, AccionesTrabajadorModel accion, string ticket) : this()
        {
            this.idcliente = idCliente;
            this.accion = accion;
            this.ticket = ticket;
            modificable = true;

            // Lines and products with prices in this page's templates; without prices in ClientePage's.
            ventasListView.ItemTemplate = CrearPlantillaVenta();
            ventasListViewSinPrecio.ItemTemplate = ClientePage.CrearPlantillaVentaSinPrecio();
            productosListView.ItemTemplate = CrearPlantillaEncabezado();
            productosListViewSinPrecio.ItemTemplate = ClientePage.CrearPlantillaProductoSinPrecio();

            ClientePage.prepararAlbaran(this);
        }

        /// <summary>The return page of the ticket: what the client may return and the lines returned.</summary>
        public void inicializar()
        {
            ClientePage.cargarAlbaran(this, PeticionClientesVentasTicket.getListaClientesDevolucionTicket(ticket, idcliente, LoginPage.usuario.Token));
        }

        public void btnMasivo_Clicked(object sender, EventArgs e) => ClientePage.insertaMasivo(this);

        public void BtnFinger_Clicked(object sender, EventArgs e) => ClientePage.imprimirAlbaran(this, true);

        public async void BtnGuiar_Clicked(object sender, EventArgs e) => await ClientePage.abrirMapa(this, NavigationMode.Driving);

        void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e) => ClientePage.eliminarVenta(this, sender, e);

        void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e) => ClientePage.insertaProducto(this, sender, e);

        #region StepperSinPrecio_ValueChanged

        /* Cuando cambia los números del stepper (sin precio)*/
        public void StepperSinPrecio_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The stepper value is a double shown as text. For example, 3 shows as "3".
            entryCantidadSinPrecio.Text = e.NewValue.ToString();
        }

        #endregion StepperSinPrecio_ValueChanged
        
        #region Stepper_ValueChanged
        /* Cuando cambia los números del stepper (con precio)*/
        public void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // This writes to the static entry.
            entryCantidad.Text = e.NewValue.ToString();
        }
        #endregion Stepper_ValueChanged
    }
}
