/*
 * Records an incoming product delivery into a warehouse for the logged-in worker. On construction
 * it fetches warehouses, suppliers and products in one blocking request, keeps them in local lists
 * and copies their names into three pickers in the same order, so a picker's selected index is
 * also an index into its list. The register button checks the form, builds a stock record from the
 * fields and the worker action passed in, and sends it only after the user confirms. The user held
 * in LoginPage supplies the token for every request and is cleared when the session is found
 * expired.
 */
using PrisaRelAccionesTrabajador;
using PrisaRelEntradaConsultaDatosModel;
using PrisaRelStock;
using PrisaRelWAPPAlmacen;
using PrisaRelWAPPProductos;
using PrisaRelWAPPProveedores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Api;

namespace PrisaRel.Paginas.Entrada
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntradaPage : ContentPage
    {
        /// <summary>
        /// These lists are filled by inicializar and copied in order into the matching pickers by
        /// inicializarAlmacenes, so position i in a list is entry i in its picker.
        /// </summary>
        private List<ItemProveedor> itemsProveedor = new List<ItemProveedor>();
        private List<ItemProducto> itemsTipoProducto = new List<ItemProducto>();
        private List<ItemAlmacen> itemsAlmacen = new List<ItemAlmacen>();
        /// <summary>
        /// Holds the whole decoded server reply; only its warehouse, supplier and product lists are
        /// read here.
        /// </summary>
        private EntradaConsultaDatosModel datosEntrada = new EntradaConsultaDatosModel();
        /// <summary>
        /// Action passed in by the caller; its IdAccion and IdFlujo are copied onto every stock
        /// record this page sends.
        /// </summary>
        private AccionesTrabajadorModel accion = new AccionesTrabajadorModel();
        private bool pregunta;

        /// <summary>
        /// Order matters: inicializar must fill the lists before inicializarAlmacenes copies them
        /// into the pickers. The header labels are set only when a user is logged in.
        /// </summary>
        public EntradaPage(AccionesTrabajadorModel _accion)
        {
            InitializeComponent();
            accion = _accion;
            inicializar();
            inicializarAlmacenes();
            if (LoginPage.usuario == null)
            {
                return;
            }
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each time the page appears, an expired token clears the user and replaces the app's
            // root with a new login page inside navigation. A valid token is replaced by its
            // refreshed value.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        /// <summary>
        /// Blocks on both the HTTP call and the body read through .Result. Any status other than
        /// 404 or 200, and any exception while parsing, reaches the catch and shows the generic
        /// initialisation alert.
        /// </summary>
        private void inicializar()
        {
            try
            {
                HttpResponseMessage response = PeticionEntrada.getListaEntrada(LoginPage.usuario.Token);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No se han encontrado almacenes", "Ok");
                }
                else if (response.StatusCode == HttpStatusCode.OK)
                {
                    string contenido = response.Content.ReadAsStringAsync().Result;
                    datosEntrada = EntradaConsultaDatosModel.FromJson(contenido);
                    //Lista de almacenes
                    itemsAlmacen = new List<ItemAlmacen>();
                    // Only warehouses that are active, active for the employee and assigned to the
                    // logged-in worker are offered.
                    foreach (WAPPAlmacenModel w in datosEntrada.almacenes)
                    {
                        if (w.Activo && w.ActivoEmpleado && w.IdTrabajador == LoginPage.usuario.IdTrabajador)
                        {
                            itemsAlmacen.Add(new ItemAlmacen
                            {
                                Id = w.Id,
                                Nombre = w.Nombre
                            });
                        }
                        
                    }
                    //Lista de proveedores
                    itemsProveedor = new List<ItemProveedor>();
                    foreach (WAPPProveedorModel p in datosEntrada.proveedores)
                    {
                        itemsProveedor.Add(new ItemProveedor
                        {
                            Id = p.Id,
                            Nombre = p.Nombre
                        });
                    }
                    //Lista de productos
                    itemsTipoProducto = new List<ItemProducto>();
                    // Products are sorted by Orden before listing, so the picker shows them in
                    // that order and index i maps to the i-th sorted product.
                    foreach (WAPPProductosModel tp in datosEntrada.productos.OrderBy(x => x.Orden))
                    {
                        itemsTipoProducto.Add(new ItemProducto
                        {
                            Id = tp.Id,
                            Nombre = tp.Nombre,
                            orden = tp.Orden
                        });
                    }
                    // Resets the form so no earlier selection, date or text is left in the fields.
                    PickerProducto.SelectedIndex = -1;
                    PickerFecha.Date = System.DateTime.Now;
                    entryCantidad.Text = "";
                    entryPrecio.Text = "";
                    PickerProveedor.SelectedIndex = -1;
                    PickerAlmacen.SelectedIndex = -1;
                    entryLote.Text = "";
                    entryPrecio.Text = "";
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
        }

        /// <summary>
        /// Appends names to each picker's items rather than replacing them; in this page it runs
        /// once, right after inicializar.
        /// </summary>
        private void inicializarAlmacenes()
        {
            foreach (ItemAlmacen item in itemsAlmacen)
            {

                PickerAlmacen.Items.Add(item.Nombre);
            }
            foreach (ItemProveedor item in itemsProveedor)
            {
                PickerProveedor.Items.Add(item.Nombre);
            }
            foreach (ItemProducto item in itemsTipoProducto)
            {

                PickerProducto.Items.Add(item.Nombre);
            }
        }




        /// <summary>
        /// Checks run in a fixed order and the first failure shows one alert and stops, so nothing
        /// is sent until every field passes.
        /// </summary>
        private void btnRegistrar_clicked(object sender, EventArgs e)
        {

            if (PickerProducto.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el producto", "Ok");
                return;
            }
            if (string.IsNullOrEmpty(entryPrecio.Text))
            {
                DisplayAlert("ERROR", "Introduzca el precio", "Ok");
                return;
            }
            // The price is parsed with the current culture. A price of zero passes, and a
            // negative price or text that is not a number is rejected.
            decimal precio;
            if (!decimal.TryParse(entryPrecio.Text, out precio) || precio < 0 )
            {
                DisplayAlert("ERROR", "Introduzca el precio", "Ok");
                return;
            }
            // Only the exact text "0" or an empty field is caught here; every other value is
            // checked by int.TryParse further down.
            if (entryCantidad.Text == "0" || string.IsNullOrEmpty(entryCantidad.Text))
            {
                DisplayAlert("ERROR", "Introduzca la cantidad", "Ok");
                return;
            }
            if (PickerProveedor.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el proeedor", "Ok");
                return;
            }
            if (string.IsNullOrEmpty(entryLote.Text))
            {
                DisplayAlert("ERROR", "Introduzca el lote", "Ok");
                return;
            }
            if (PickerAlmacen.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el almacen", "Ok");
                return;
            }
            // Quantity is parsed last; text such as "2.5" or "abc" fails here even though it
            // passed the earlier check.
            int cantidad;
            if (!int.TryParse(entryCantidad.Text, out cantidad))
            {
                DisplayAlert("ERROR", "Introduzca la cantidad", "Ok");
                return;
            }
            StockModel stock = new StockModel();
            stock.Cantidad = cantidad;
            stock.Fecha = PickerFecha.Date;
            stock.FechaAlta = DateTime.Now;
            stock.FechaMovil = DateTime.Now;
            stock.IdAccion = accion.IdAccion;
            stock.IdFlujo = accion.IdFlujo;
            // The picker indexes are used directly as list indexes, which works because the lists
            // and pickers share the same order.
            stock.IdProducto = itemsTipoProducto[PickerProducto.SelectedIndex].Id;
            stock.IdAlmacen = itemsAlmacen[PickerAlmacen.SelectedIndex].Id;
            stock.PrecioCompraUnidad = precio;
            // Line total is quantity times unit price, e.g. 3 units at 2.50 give 7.50.
            stock.TotalLinea = stock.Cantidad * stock.PrecioCompraUnidad;
            stock.IdProveedor = itemsProveedor[PickerProveedor.SelectedIndex].Id;
            stock.Trazabilidad = entryLote.Text;
            stock.IdEstadoAlbaran = 1;
            stock.IdTrabajadorDescarga = LoginPage.usuario.IdTrabajador;
            insertaStock(stock);
        }

        /// <summary>
        /// Async void, so callers do not wait for it. Nothing is sent unless the user answers yes,
        /// and the request itself runs synchronously once confirmed.
        /// </summary>
        private async void insertaStock(StockModel stock)
        {
            bool response = await DisplayAlert("Información", "¿Desea realizar la entrada de producto?", "Si", "No");
            if (response == true)
            {
                try
                {
                    HttpResponseMessage respuesta = PeticionClientesVentasTicket.insertaStock(stock, LoginPage.usuario.Token);

                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Xamarin.Forms.Application.Current.MainPage = new LoginPage();

                    }

                    // A 404 here means the server reports no stock available in the chosen
                    // warehouse; the body is read but not shown.
                    if (respuesta.StatusCode == HttpStatusCode.NotFound)
                    {
                        string contenido = respuesta.Content.ReadAsStringAsync().Result;
                        await DisplayAlert("ERROR", "No hay stock disponible en ese almacén", "OK");

                    }
                    else if (respuesta.StatusCode == HttpStatusCode.OK)
                    {

                        // On success the user can stay and enter another product, which clears
                        // only the form fields and keeps the loaded lists, or leave, which pops
                        // this page.
                        response = await DisplayAlert("Información", "Producto registrado correctamente.¿Desea registrar otro producto?", "Si", "No");
                        if (response == true)
                        {

                            PickerProducto.SelectedIndex = -1;
                            PickerFecha.Date = System.DateTime.Now;
                            entryCantidad.Text = "";
                            entryPrecio.Text = "";
                            PickerProveedor.SelectedIndex = -1;
                            PickerAlmacen.SelectedIndex = -1;
                            entryLote.Text = "";
                        }
                        else
                        {

                            Navigation.PopAsync();

                        }
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.Conflict)
                    {
                        string respuestaApi = respuesta.Content.ReadAsStringAsync().Result;
                        await DisplayAlert("ERROR", respuestaApi, "OK");
                    }
                    else
                    {
                        // Any other status is turned into an exception so the catch shows the
                        // generic registration error.
                        throw new Exception();
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert("Error", "Error al registrar el producto", "Ok");
                }
            }
        }

    }
}
