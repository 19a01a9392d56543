using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PrisaRel.Api;
using PrisaRel.ClienteVentaConsulta;
using PrisaRel.Clases;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using PrisaRelWAPPVentasTicket;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    /// <summary>
    /// State, constructor, loading and the handlers the XAML names. ticket "0" is a new delivery note; a null
    /// accion reopens an existing ticket, whose action then comes with the ticket's data. The steps a return page
    /// (Devolucion.DevolucionPage) takes too are static, on the IPaginaAlbaran they work on.
    /// </summary>
    public partial class ClientePage : ContentPage, IPaginaAlbaran
    {
        int idcliente;
        AccionesTrabajadorModel accion;
        string ticket;
        ClientesModel cliente;
        ClienteVentaConsultaModel ventas;
        List<ItemVenta> items = new List<ItemVenta>();
        List<ItemProducto> itemsProductos = new List<ItemProducto>();
        List<ItemCabeceraPredefinido> itemsPredefinidos;
        decimal total;
        bool modificable;

        AccionesTrabajadorModel IPaginaAlbaran.accion { get => accion; set => accion = value; }
        string IPaginaAlbaran.ticket { get => ticket; set => ticket = value; }
        ClientesModel IPaginaAlbaran.cliente { get => cliente; set => cliente = value; }
        ClienteVentaConsultaModel IPaginaAlbaran.ventas { get => ventas; set => ventas = value; }
        List<ItemVenta> IPaginaAlbaran.items { get => items; set => items = value; }
        List<ItemProducto> IPaginaAlbaran.itemsProductos { get => itemsProductos; set => itemsProductos = value; }
        decimal IPaginaAlbaran.total { get => total; set => total = value; }
        bool IPaginaAlbaran.modificable { get => modificable; set => modificable = value; }
        void IPaginaAlbaran.inicializar() => inicializar();

        public ClientePage(int idCliente, AccionesTrabajadorModel accion, string ticket)
        {
            InitializeComponent();
            this.idcliente = idCliente;
            this.accion = accion;
            this.ticket = ticket;
            modificable = true;

            // The row templates of the pieces: sale lines with and without prices, products with and without prices.
            ventasListView.ItemTemplate = CreateVentaTemplate();
            ventasListViewSinPrecio.ItemTemplate = CrearPlantillaVentaSinPrecio();
            productosListView.ItemTemplate = CrearPlantillaVentas();
            productosListViewSinPrecio.ItemTemplate = CrearPlantillaProductoSinPrecio();

            // Every warehouse in LoginPage.almacenes' order: generarPedidoPredefinido takes the one at the picker's index.
            foreach (var almacen in LoginPage.almacenes)
            {
                PickerMaterial.Items.Add(almacen.Nombre);
                PickerMaterialSinPrecio.Items.Add(almacen.Nombre);
            }
            // The sale reads PickerMaterial, also when the panel without prices shows its own picker.
            PickerMaterialSinPrecio.SelectedIndexChanged += (s, e) => PickerMaterial.SelectedIndex = PickerMaterialSinPrecio.SelectedIndex;

            prepararAlbaran(this);

            PickerMaterial.IsVisible = PickerMaterialSinPrecio.IsVisible = accion?.IdAccion == 2;
        }

        /// <summary>
        /// The header from the session (employee, working date, van) and the ticket (none when new), the payment methods,
        /// quantity 1; then the first load, the client's usual payment (IdEstadoAlbaran 1 COBRADO, 2 VALE, 3 other)
        /// selected and his warning shown.
        /// </summary>
        internal static void prepararAlbaran(IPaginaAlbaran pagina)
        {
            Picker PickerFormaPago = (Picker)pagina.FindByName("PickerFormaPago"), PickerFormaPagoSinPrecio = (Picker)pagina.FindByName("PickerFormaPagoSinPrecio");
            ((Label)pagina.FindByName("empleadoLabel")).Text = LoginPage.usuario.Nombre;
            ((Label)pagina.FindByName("fechaTrabajoLabel")).Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            ((Label)pagina.FindByName("numVehiculoLabel")).Text = LoginPage.usuario.Almacen;
            ((Label)pagina.FindByName("ticketLabel")).Text = pagina.ticket == "0" ? "" : pagina.ticket;

            foreach (string formaPago in new[] { "COBRADO", "VALE", "PENDIENTE" })
            {
                PickerFormaPago.Items.Add(formaPago);
                PickerFormaPagoSinPrecio.Items.Add(formaPago);
            }
            ((Stepper)pagina.FindByName("StepCantidad")).Value = ((Stepper)pagina.FindByName("StepCantidadSinPrecio")).Value = 1;

            pagina.inicializar();

            if (pagina.cliente != null)
            {
                PickerFormaPago.SelectedIndex = PickerFormaPagoSinPrecio.SelectedIndex = pagina.cliente.IdEstadoAlbaran >= 1 && pagina.cliente.IdEstadoAlbaran <= 3 ? pagina.cliente.IdEstadoAlbaran - 1 : -1;
                if (pagina.cliente.AvisoAppActivo)
                {
                    pagina.DisplayAlert("Aviso", pagina.cliente.AvisoApp, "Ok");
                }
            }
        }

        /// <summary>The sale lines' template without prices (product and quantity).</summary>
        internal static DataTemplate CrearPlantillaVentaSinPrecio()
        {
            return new DataTemplate(() => { ViewCell celda = null; ConfigurarPlantillaCliente(ref celda); return celda; });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        /// <summary>The sale page of the ticket; a client set for them may turn it into a simplified invoice.</summary>
        void inicializar()
        {
            if (cargarAlbaran(this, PeticionClientesVentasTicket.getListaClientesVentasTicket(ticket, idcliente, LoginPage.usuario.Token)))
            {
                btnFSimplificada.IsVisible = cliente.EsFacturaSimplificada == true;
            }
        }

        /// <summary>
        /// Loads the client, the products he may buy with his prices and the lines of the ticket from the page's answer, and
        /// shows them: the panel with or without prices as his notes are printed, the total. An invoiced note is no longer
        /// modifiable. False when nothing was loaded.
        /// </summary>
        internal static bool cargarAlbaran(IPaginaAlbaran pagina, HttpResponseMessage respuesta)
        {
            try
            {
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    pagina.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var ventas = pagina.ventas = ClienteVentaConsultaModel.FromJson(respuesta.Content.ReadAsStringAsync().Result);
                    var cliente = pagina.cliente = ventas.cliente;
                    if (pagina.accion == null)
                    {
                        pagina.accion = ventas.accion;
                    }

                    var itemsProductos = pagina.itemsProductos = ventas.clientesProductos.Select(p => new ItemProducto
                    {
                        Id = p.IdProducto,
                        producto = p.Producto,
                        precio = p.Precio,
                        familia = p.Familia,
                        baseImponible = p.BaseImponible,
                        baseIva = (double)p.PrecioSinRecargo,
                        totalRecargo = p.TotalRecargo,
                        IVA = p.IVA,
                        precioSinRecargo = p.PrecioSinRecargo,
                        TipoRecargo = p.TipoRecargo,
                        tipoIva = p.TipoIva,
                        orden = p.Orden
                    }).OrderBy(p => p.orden).ToList();

                    var items = pagina.items = ventas.clientesVentas.Select(v => new ItemVenta
                    {
                        Id = v.Id,
                        VentaProducto = v.Producto,
                        VentaPrecio = v.PrecioCompraUnidad.ToString(),
                        VentaCantidad = v.Cantidad.ToString(),
                        VentaTotal = v.TotalLinea.ToString(),
                        Fecha = v.Fecha,
                        FechaAlta = v.FechaAlta
                    }).ToList();

                    pagina.total = (decimal)ventas.clientesVentas.Sum(v => v.TotalLinea);
                    pagina.modificable = !ventas.clientesVentas.Any(v => v.IdFacturaDesglose != null);

                    ((Label)pagina.FindByName("clienteLabel")).Text = cliente.Nombre;
                    ((Label)pagina.FindByName("accionLabel")).Text = pagina.accion?.Descripcion;
                    ((Label)pagina.FindByName("lblTotal")).Text = pagina.total.ToString("0.00") + "€";
                    // ImpresionPrecioAlbaran true: the client's notes carry no prices.
                    ((StackLayout)pagina.FindByName("PanelPrecio")).IsVisible = !cliente.ImpresionPrecioAlbaran;
                    ((StackLayout)pagina.FindByName("PanelSinPrecio")).IsVisible = cliente.ImpresionPrecioAlbaran;

                    ((ListView)pagina.FindByName("ventasListView")).ItemsSource = items;
                    ((ListView)pagina.FindByName("ventasListViewSinPrecio")).ItemsSource = items;
                    ((ListView)pagina.FindByName("productosListView")).ItemsSource = itemsProductos;
                    ((ListView)pagina.FindByName("productosListViewSinPrecio")).ItemsSource = itemsProductos;
                    return true;
                }
                else
                {
                    pagina.DisplayAlert("Error", "Error al inicializar los datos", "Ok");
                }
            }
            catch (Exception)
            {
                pagina.DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
            return false;
        }

        /// <summary>
        /// Deletes the ticket when it has no line (a new note whose lines all failed, or whose last line was
        /// deleted); the page is then a new note again ("0"). A ticket with lines is kept.
        /// </summary>
        internal static void eliminarTicket(IPaginaAlbaran pagina)
        {
            if (pagina.ventas.clientesVentas.Count != 0)
            {
                return;
            }

            HttpResponseMessage respuesta = PeticionClientesVentasTicket.deleteTicket(pagina.ticket, LoginPage.usuario.Token);

            if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                pagina.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
            {
                pagina.ticket = "0";
                ((Label)pagina.FindByName("ticketLabel")).Text = "";
            }
            else
            {
                pagina.DisplayAlert("Error", "No se ha podido eliminar el albarán\n Contacte con soporte informático.", "Ok");
            }
        }

        private void BtnFinger_Clicked(object sender, EventArgs e)
        {
            imprimirAlbaran(this, false);
        }

        /// <summary>
        /// Prints the delivery note (of a return with devolucion) on the printer chosen in the configuration (none chosen:
        /// offers to choose it).
        /// </summary>
        internal static async void imprimirAlbaran(IPaginaAlbaran pagina, bool devolucion)
        {
            if (pagina.ticket == "0")
            {
                await pagina.DisplayAlert("Error", "El albaran no esta completo", "Ok");
                return;
            }

            if (String.IsNullOrEmpty(await SecureStorage.GetAsync("Impresora")))
            {
                if (await pagina.DisplayAlert("Informacion", "No hay impresoras definidas\n¿Desea configurarla ahora?", "Si", "No"))
                {
                    await pagina.Navigation.PushAsync(new Configuracion.Bluetooth());
                }
                return;
            }

            try
            {
                IImpresion impresora = new IImpresion();
                var ventas = pagina.ventas;
                bool cobrado = ventas.clientesVentas[0].IdEstadoAlbaran == 1;
                string total = Decimal.Round(pagina.total, 2).ToString("0.00");
                Task<int> impreso = devolucion ? impresora.imprimirDevolucionCobrada(ventas, LoginPage.usuario.Nombre, total, cobrado, LoginPage.usuario.FechaTrabajo)
                    : impresora.imprimirTicketCobrada(ventas, LoginPage.usuario.Nombre, total, cobrado, LoginPage.usuario.FechaTrabajo);
                if (impreso.Result == 0)
                {
                    await pagina.DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                }
            }
            catch (Exception)
            {
                await pagina.DisplayAlert("Error", "No es posible imprimir el albarán", "Ok");
            }
        }

        /// <summary>Driving directions to the client in the map app.</summary>
        private async void BtnGuiar_Clicked(object sender, EventArgs e)
        {
            await abrirMapa(this, NavigationMode.Driving);
        }

        /// <summary>The client's location in the map app.</summary>
        private async void BtnUbicacion_Clicked(object sender, EventArgs e)
        {
            await abrirMapa(this, NavigationMode.None);
        }

        internal static async Task abrirMapa(IPaginaAlbaran pagina, NavigationMode modo)
        {
            var cliente = pagina.cliente;
            if (String.IsNullOrEmpty(cliente?.Latitud) || String.IsNullOrEmpty(cliente.Longitud))
            {
                await pagina.DisplayAlert("Error", "No hay ubicaciones definidas", "Cerrar");
                return;
            }

            try
            {
                await Map.OpenAsync(Convert.ToDouble(cliente.Latitud), Convert.ToDouble(cliente.Longitud), new MapLaunchOptions
                {
                    Name = "Cliente",
                    NavigationMode = modo
                });
            }
            catch (Exception)
            {
                await pagina.DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
        }

        /// <summary>The client's delivery notes not collected, when he has any.</summary>
        private async void BtnPendiente_Clicked(object sender, EventArgs e)
        {
            if (cliente?.CantidadPendiente > 0)
            {
                await Navigation.PushAsync(new Pendientes.PendientesPage(idcliente));
            }
            else
            {
                await DisplayAlert("Información", "El cliente no tiene albaranes pendientes", "Ok");
            }
        }

        /// <summary>Finds products by name: only those whose name holds the text stay listed (empty text: all).</summary>
        private async void btnBuscar_Clicked(object sender, EventArgs e)
        {
            string texto = await DisplayPromptAsync("Buscar", "Nombre del producto", "Buscar", "Cancelar");
            if (texto == null)
            {
                return;
            }

            List<ItemProducto> encontrados = itemsProductos.FindAll(p => p.producto.ToUpper().Contains(texto.Trim().ToUpper()));
            productosListView.ItemsSource = encontrados;
            productosListViewSinPrecio.ItemsSource = encontrados;
        }

        /// <summary>The client's last tickets, one block per ticket, in PopUpInfoVentas.</summary>
        private async void btnInfo_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpResponseMessage respuesta = PeticionClientesVentasTicket.getListaClientesVentas10Ticket(idcliente, LoginPage.usuario.Token);

                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Información", "El cliente no tiene ventas", "Ok");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    List<Item> datosVentas = new List<Item>();
                    foreach (var venta in WAPPVentasTicketModel.FromJson(respuesta.Content.ReadAsStringAsync().Result))
                    {
                        Item item = datosVentas.Find(x => x.ticket == venta.Ticket);
                        if (item == null)
                        {
                            item = new Item { index = datosVentas.Count, ticket = venta.Ticket, cliente = venta.Cliente, empleado = venta.NombreTrabajador,
                                impresionAlbaranPrecio = venta.ImpresionPrecioAlbaran, fecha = venta.Fecha.ToString("dd-MM-yyyy"), ventas = new List<ItemVentaConsulta>() };
                            datosVentas.Add(item);
                        }
                        // Notes printed without prices show "--" as the other consultations do.
                        item.ventas.Add(new ItemVentaConsulta { Id = venta.Id, VentaProducto = venta.Producto, VentaCantidad = venta.Cantidad.ToString(),
                            VentaTotal = venta.ImpresionPrecioAlbaran == true ? "--" : venta.TotalLinea.ToString() });
                    }
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopUpInfoVentas(datosVentas));
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Error al consultar las ventas del cliente", "Ok");
            }
        }

        private async void btnPredefinido_Clicked(object sender, EventArgs e)
        {
            if (modificable == false)
            {
                await DisplayAlert("Error", "El albarán está facturado.\nNo se puede modificar", "Ok");
                return;
            }
            generarPedidoPredefinido();
        }

        private void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            eliminarVenta(this, sender, e);
        }

        /// <summary>Deletes the tapped line once confirmed; a ticket left without lines is deleted too.</summary>
        internal static async void eliminarVenta(IPaginaAlbaran pagina, object sender, ItemTappedEventArgs e)
        {
            ItemVenta venta = e.Item as ItemVenta;
            ((ListView)sender).SelectedItem = null;

            if (pagina.modificable == false)
            {
                await pagina.DisplayAlert("Error", "El albarán está facturado.\nNo se puede eliminar", "Ok");
                return;
            }

            if (!await pagina.DisplayAlert("Información", "¿Desea eliminar la venta de " + venta.VentaProducto + "?", "Si", "No"))
            {
                return;
            }

            try
            {
                HttpResponseMessage respuesta = PeticionClientesVentasTicket.deleteVenta(venta.Id, LoginPage.usuario.Token);

                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await pagina.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    await pagina.DisplayAlert("Error", "No se ha encontrado la venta", "Ok");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await pagina.DisplayAlert("Información", "Venta eliminada correctamente", "Ok");
                    pagina.inicializar();
                    if (pagina.items.Count == 0 && pagina.ticket != "0")
                    {
                        eliminarTicket(pagina);
                        pagina.inicializar();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                await pagina.DisplayAlert("Error", "Error al eliminar la venta", "Ok");
            }
        }

        private void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            insertaProducto(this, sender, e);
        }

        /// <summary>Sells the tapped product: the quantity in the panel's entry, sent as a bulk of one line.</summary>
        internal static async void insertaProducto(IPaginaAlbaran pagina, object sender, ItemTappedEventArgs e)
        {
            ItemProducto producto = e.Item as ItemProducto;
            ((ListView)sender).SelectedItem = null;

            Entry cantidad = (Entry)pagina.FindByName(((StackLayout)pagina.FindByName("PanelPrecio")).IsVisible ? "entryCantidad" : "entryCantidadSinPrecio");
            if (!int.TryParse(cantidad.Text, out int unidades) || unidades <= 0)
            {
                await pagina.DisplayAlert("Error", "Introduzca una cantidad válida", "Ok");
                return;
            }

            insertaStockMasivo(pagina, new List<ItemProductoMasivo> { copiaMasivo(producto, unidades) });
        }

        private void btnMasivo_Clicked(object sender, EventArgs e)
        {
            insertaMasivo(this);
        }

        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            entryCantidad.Text = e.NewValue.ToString();
        }

        private void StepperSinPrecio_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            entryCantidadSinPrecio.Text = e.NewValue.ToString();
        }
    }
}
