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
    /// accion reopens an existing ticket, whose action then comes with the ticket's data.
    /// </summary>
    public partial class ClientePage : ContentPage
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

        public ClientePage(int idCliente, AccionesTrabajadorModel accion, string ticket)
        {
            InitializeComponent();
            this.idcliente = idCliente;
            this.accion = accion;
            this.ticket = ticket;
            modificable = true;
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            ticketLabel.Text = ticket == "0" ? "" : ticket;

            // The row templates of the pieces: sale lines with and without prices, products with and without prices.
            ventasListView.ItemTemplate = CreateVentaTemplate();
            ventasListViewSinPrecio.ItemTemplate = new DataTemplate(() => { ViewCell celda = null; ConfigurarPlantillaCliente(ref celda); return celda; });
            productosListView.ItemTemplate = CrearPlantillaVentas();
            productosListViewSinPrecio.ItemTemplate = CrearPlantillaProductoSinPrecio();

            foreach (string formaPago in new[] { "COBRADO", "VALE", "PENDIENTE" })
            {
                PickerFormaPago.Items.Add(formaPago);
                PickerFormaPagoSinPrecio.Items.Add(formaPago);
            }
            // Every warehouse in LoginPage.almacenes' order: generarPedidoPredefinido takes the one at the picker's index.
            foreach (var almacen in LoginPage.almacenes)
            {
                PickerMaterial.Items.Add(almacen.Nombre);
                PickerMaterialSinPrecio.Items.Add(almacen.Nombre);
            }
            // The sale reads PickerMaterial, also when the panel without prices shows its own picker.
            PickerMaterialSinPrecio.SelectedIndexChanged += (s, e) => PickerMaterial.SelectedIndex = PickerMaterialSinPrecio.SelectedIndex;
            StepCantidad.Value = StepCantidadSinPrecio.Value = 1;

            inicializar();

            PickerMaterial.IsVisible = PickerMaterialSinPrecio.IsVisible = accion?.IdAccion == 2;
            if (cliente != null)
            {
                // The client's usual payment (IdEstadoAlbaran 1 COBRADO, 2 VALE, 3 other) comes selected.
                PickerFormaPago.SelectedIndex = PickerFormaPagoSinPrecio.SelectedIndex = cliente.IdEstadoAlbaran >= 1 && cliente.IdEstadoAlbaran <= 3 ? cliente.IdEstadoAlbaran - 1 : -1;
                if (cliente.AvisoAppActivo)
                {
                    DisplayAlert("Aviso", cliente.AvisoApp, "Ok");
                }
            }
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

        /// <summary>
        /// Loads the client, the products he may buy with his prices and the lines of the ticket, and shows them: the
        /// panel with or without prices as his notes are printed, the total. An invoiced note is no longer modifiable.
        /// </summary>
        void inicializar()
        {
            try
            {
                HttpResponseMessage respuesta = PeticionClientesVentasTicket.getListaClientesVentasTicket(ticket, idcliente, LoginPage.usuario.Token);

                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ventas = ClienteVentaConsultaModel.FromJson(respuesta.Content.ReadAsStringAsync().Result);
                    cliente = ventas.cliente;
                    if (accion == null)
                    {
                        accion = ventas.accion;
                    }

                    itemsProductos = ventas.clientesProductos.Select(p => new ItemProducto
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

                    items = ventas.clientesVentas.Select(v => new ItemVenta
                    {
                        Id = v.Id,
                        VentaProducto = v.Producto,
                        VentaPrecio = v.PrecioCompraUnidad.ToString(),
                        VentaCantidad = v.Cantidad.ToString(),
                        VentaTotal = v.TotalLinea.ToString(),
                        Fecha = v.Fecha,
                        FechaAlta = v.FechaAlta
                    }).ToList();

                    total = (decimal)ventas.clientesVentas.Sum(v => v.TotalLinea);
                    modificable = !ventas.clientesVentas.Any(v => v.IdFacturaDesglose != null);

                    clienteLabel.Text = cliente.Nombre;
                    accionLabel.Text = accion?.Descripcion;
                    lblTotal.Text = total.ToString("0.00") + "€";
                    // ImpresionPrecioAlbaran true: the client's notes carry no prices.
                    PanelPrecio.IsVisible = !cliente.ImpresionPrecioAlbaran;
                    PanelSinPrecio.IsVisible = cliente.ImpresionPrecioAlbaran;
                    btnFSimplificada.IsVisible = cliente.EsFacturaSimplificada == true;

                    ventasListView.ItemsSource = items;
                    ventasListViewSinPrecio.ItemsSource = items;
                    productosListView.ItemsSource = itemsProductos;
                    productosListViewSinPrecio.ItemsSource = itemsProductos;
                }
                else
                {
                    DisplayAlert("Error", "Error al inicializar los datos", "Ok");
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
        }

        /// <summary>
        /// Deletes the ticket when it has no line (a new note whose lines all failed, or whose last line was
        /// deleted); the page is then a new note again ("0"). A ticket with lines is kept.
        /// </summary>
        void eliminarTicket()
        {
            if (ventas.clientesVentas.Count != 0)
            {
                return;
            }

            HttpResponseMessage respuesta = PeticionClientesVentasTicket.deleteTicket(ticket, LoginPage.usuario.Token);

            if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ticket = "0";
                ticketLabel.Text = "";
            }
            else
            {
                DisplayAlert("Error", "No se ha podido eliminar el albarán\n Contacte con soporte informático.", "Ok");
            }
        }

        /// <summary>
        /// Prints the delivery note on the printer chosen in the configuration (none chosen: offers to choose it).
        /// </summary>
        private async void BtnFinger_Clicked(object sender, EventArgs e)
        {
            if (ticket == "0")
            {
                await DisplayAlert("Error", "El albaran no esta completo", "Ok");
                return;
            }

            if (String.IsNullOrEmpty(await SecureStorage.GetAsync("Impresora")))
            {
                if (await DisplayAlert("Informacion", "No hay impresoras definidas\n¿Desea configurarla ahora?", "Si", "No"))
                {
                    await Navigation.PushAsync(new Configuracion.Bluetooth());
                }
                return;
            }

            try
            {
                IImpresion impresora = new IImpresion();
                bool cobrado = ventas.clientesVentas[0].IdEstadoAlbaran == 1;
                if (impresora.imprimirTicketCobrada(ventas, LoginPage.usuario.Nombre, Decimal.Round(total, 2).ToString("0.00"), cobrado, LoginPage.usuario.FechaTrabajo).Result == 0)
                {
                    await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "No es posible imprimir el albarán", "Ok");
            }
        }

        /// <summary>Driving directions to the client in the map app.</summary>
        private async void BtnGuiar_Clicked(object sender, EventArgs e)
        {
            await abrirMapa(NavigationMode.Driving);
        }

        /// <summary>The client's location in the map app.</summary>
        private async void BtnUbicacion_Clicked(object sender, EventArgs e)
        {
            await abrirMapa(NavigationMode.None);
        }

        private async Task abrirMapa(NavigationMode modo)
        {
            if (String.IsNullOrEmpty(cliente?.Latitud) || String.IsNullOrEmpty(cliente.Longitud))
            {
                await DisplayAlert("Error", "No hay ubicaciones definidas", "Cerrar");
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
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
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

        /// <summary>Deletes the tapped line once confirmed; a ticket left without lines is deleted too.</summary>
        private async void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemVenta venta = e.Item as ItemVenta;
            ((ListView)sender).SelectedItem = null;

            if (modificable == false)
            {
                await DisplayAlert("Error", "El albarán está facturado.\nNo se puede eliminar", "Ok");
                return;
            }

            if (!await DisplayAlert("Información", "¿Desea eliminar la venta de " + venta.VentaProducto + "?", "Si", "No"))
            {
                return;
            }

            try
            {
                HttpResponseMessage respuesta = PeticionClientesVentasTicket.deleteVenta(venta.Id, LoginPage.usuario.Token);

                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "No se ha encontrado la venta", "Ok");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await DisplayAlert("Información", "Venta eliminada correctamente", "Ok");
                    inicializar();
                    if (items.Count == 0 && ticket != "0")
                    {
                        eliminarTicket();
                        inicializar();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Error al eliminar la venta", "Ok");
            }
        }

        /// <summary>Sells the tapped product: the quantity in the panel's entry, sent as a bulk of one line.</summary>
        private async void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemProducto producto = e.Item as ItemProducto;
            ((ListView)sender).SelectedItem = null;

            Entry cantidad = PanelPrecio.IsVisible ? entryCantidad : entryCantidadSinPrecio;
            if (!int.TryParse(cantidad.Text, out int unidades) || unidades <= 0)
            {
                await DisplayAlert("Error", "Introduzca una cantidad válida", "Ok");
                return;
            }

            insertaStockMasivo(new List<ItemProductoMasivo>
            {
                new ItemProductoMasivo
                {
                    Id = producto.Id,
                    producto = producto.producto,
                    precio = producto.precio,
                    familia = producto.familia,
                    baseImponible = producto.baseImponible,
                    baseIva = producto.baseIva,
                    totalRecargo = producto.totalRecargo,
                    IVA = producto.IVA,
                    precioSinRecargo = producto.precioSinRecargo,
                    TipoRecargo = producto.TipoRecargo,
                    tipoIva = producto.tipoIva,
                    cantidad = unidades,
                    orden = producto.orden
                }
            });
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
