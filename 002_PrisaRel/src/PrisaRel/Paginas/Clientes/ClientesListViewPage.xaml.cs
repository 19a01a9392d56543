/*
 * A Xamarin.Forms page searches clients by name through the API, lists them, and sends a tapped
 * client to a flow chosen by the mode set in the constructor. The search fills `clientes` and its
 * projection `items`, which is bound to the list view. A tap stores the client id in the static
 * `idCliente`, then opens an action page, the orders page or the visits query page, or registers a
 * visit with the device position. Every server call uses the token in `LoginPage.usuario`.
 * `OnAppearing` checks that token and refreshes it, and a 401 response sends the user back to
 * login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using PrisaRel.Api;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Clientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientesListViewPage : ContentPage
    {
        /// <summary>
        /// Server records for the last search, sorted by `Nombre`; `items` below is the row
        /// projection the list view shows.
        /// </summary>
        private List<ClientesModel> clientes;
        private List<ItemCliente> items;
        /// <summary>
        /// Public and static, so the last tapped client id stays readable from outside this
        /// instance.
        /// </summary>
        public static int idCliente;
        /// <summary>
        /// Starts as an empty model so the mode-only constructor still has a non-null action; only
        /// the action constructor replaces it.
        /// </summary>
        private AccionesTrabajadorModel accion = new AccionesTrabajadorModel();

        /// <summary>
        /// The tap handler also reads 2 (register a visit) and 3 (look up visits), beyond the
        /// values noted in the constructors.
        /// </summary>
        private int tipoBusqueda;


        /// <summary>
        /// Action flow: the header shows the user's name, work date as day-month-year with dashes,
        /// warehouse and the action description.
        /// </summary>
        public ClientesListViewPage (AccionesTrabajadorModel _accion)
		{
			InitializeComponent();
			accion = _accion;
            tipoBusqueda = 0; //0 si es por accion, 1 si solo lista los clientes
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.Text = accion.Descripcion;
        }

        /// <summary>
        /// Mode flow: same header, but the action label is hidden because `accion` stays the empty
        /// default.
        /// </summary>
        public ClientesListViewPage(int tipo)
        {
            InitializeComponent();
            tipoBusqueda = tipo; //0 si es por accion, 1 si solo lista los clientes
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.IsVisible = false;
        }

        /// <summary>
        /// Runs each time the page is shown, including on return from a pushed page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An expired token clears the user and swaps the root page for login; otherwise the
            // refreshed token is stored back.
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

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Remove spaces
            remolqueSBar.Text = (remolqueSBar.Text ?? string.Empty).Replace(" ", string.Empty);
            // Text like "Garcia Lopez" is sent as "GarciaLopez"; a null search text becomes an
            // empty query.
            buscarClientes(remolqueSBar.Text);
        }

        /// <summary>
        /// Alerts are not awaited, so they show while the method goes on to rebind the list in
        /// `finally`.
        /// </summary>
        private void buscarClientes(string nombre)
        {
            try
            {
                var respuesta = PeticionClientes.getListaClientes(nombre, LoginPage.usuario.Token);
                // After resetting to login the status checks below still run, so the final else
                // alert also appears.
                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }

                // Not found empties both lists so the view clears instead of keeping the old
                // results.
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "Ok");
                    clientes = new List<ClientesModel>();
                    items = new List<ItemCliente>();
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    // `.Result` blocks the calling UI thread until the body is read.
                    var contenido = respuesta.Content.ReadAsStringAsync().Result;

                    clientes = ClientesModel.FromJson(contenido).OrderBy(x => x.Nombre).ToList();

                    items = new List<ItemCliente>();

                    foreach (var clientee in clientes)
                    {
                        // `EstadoAbrv` is the first character of `Estado`'s text, e.g. "Activo"
                        // gives "A"; an empty text throws and lands in the catch.
                        items.Add(new ItemCliente
                        {
                            Id = clientee.Id,
                            Nombre = clientee.Nombre,
                            Poblacion = clientee.Poblacion,
                            Estado = clientee.Estado,
                            EstadoAbrv = clientee.Estado.ToString().Substring(0, 1),
                            TipoCliente = clientee.TipoCliente,
                            Latitud = clientee.Latitud
                        });
                    }
                }
                else
                {
                    // Other statuses keep the previous lists, which `finally` rebinds; before any
                    // successful search `items` is still null.
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "OK");
                }
            }
            catch (Exception)
            {
                // Any failure, including JSON parsing or the substring above, leaves the view
                // empty.
                clientes = new List<ClientesModel>();
                items = new List<ItemCliente>();
                DisplayAlert("Información", "Error en la busqueda", "OK");

            }
            finally
            {
                // A `List<T>` raises no change notifications, so the source is cleared and
                // reassigned to make the ListView rebuild its rows.
                expedientesListView.ItemsSource = null;
                expedientesListView.ItemsSource = items;
            }
        }

        private void RemolqueSBar_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void ExpedientesListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {

        }


        /// <summary>
        /// `async void` event handler: every exception is caught here, since none could reach a
        /// caller.
        /// </summary>
        private async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // A non-`ItemCliente` item gives null, the next line throws, and the generic error
                // alert is shown.
                ItemCliente clienteSeleccionado = e.Item as ItemCliente;
                idCliente = clienteSeleccionado.Id;

                expedientesListView.SelectedItem = -1;

                if (tipoBusqueda == 0) // 0 si es por acciones, 1 si es solo lista de clientes
                {
                    // Action id 6 goes to the return page; every other action opens the client
                    // page.
                    if (accion.IdAccion == 6)
                    {
                        await Navigation.PushAsync(new Devolucion.DevolucionPage(idCliente, accion, "0"));
                    }
                    else
                    {
                        await Navigation.PushAsync(new ClientePage(idCliente, accion, "0"));
                    }
                }

                if (tipoBusqueda == 1)
                {
                    await Navigation.PushAsync(new Pedidos.PedidosPage(idCliente));
                }

                if (tipoBusqueda == 2)
                {
                    // The prompt only appears for clients with no stored latitude.
                    if (string.IsNullOrEmpty(clienteSeleccionado.Latitud))
                    {
                        // The location prompt finishes before the visit is registered, and each
                        // asks for its own position fix.
                        await asignarLocalizacion(idCliente);
                    }
                    // Not awaited: the handler reaches `finally` while the visit is still being
                    // registered, and `registrarVisita` handles its own errors.
                    registrarVisita(idCliente);
                }
                if (tipoBusqueda == 3)
                {
                    await Navigation.PushAsync(new Visitas.ClientesVisitasConsultaPage(idCliente));
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
            finally
            {
                // Clears the list after each tap, so on return the user must search again.
                expedientesListView.ItemsSource = null;
            }
        }


        /// <summary>
        /// Same clear-and-reassign rebind used after a search.
        /// </summary>
        private void refrescarViewExpediente()
        {
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = items;
        }

        /// <summary>
        /// Gets a best-accuracy position and posts the visit; without a position nothing is sent.
        /// </summary>
        private async void registrarVisita(int idCliente)
        {
            Location location = null;
            try
            {
                location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
            }

            // A null result with no exception skips the request without any alert.
            if (location != null)
            {
                try
                {
                    var respuesta = PeticionClientesVisitas.registrarClientevisita(
                        idCliente, LoginPage.usuario.IdTrabajador, location,LoginPage.usuario.Token);

                    // Status checks go on after the reset, so the final else alert also appears
                    // for a 401.
                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }

                    if (respuesta.StatusCode == HttpStatusCode.NotFound)
                    {
                        await DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.OK)
                    {
                        await DisplayAlert("Informacion", "Visita realizada correctamente.", "OK");
                        // A registered visit returns the navigation stack to its root page.
                        await Navigation.PopToRootAsync(true);
                    }
                    else
                    {
                        await DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                }

            }
                                
        }


        /// <summary>
        /// Asks first; on yes it sends a PATCH that replaces only the client's coordinates.
        /// </summary>
        public async Task asignarLocalizacion(int idcliente)
        {
            if (await DisplayAlert("Información", "¿Desea asignar la localización actual al cliente?", "Si", "No"))
            {
                Location location = null;
                try
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                }
                catch (Exception)
                {
                    await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
                }

                if (location != null)
                {
                    using (var ClientHandler = new HttpClientHandler())
                    {
                        using (var Client = new HttpClient(ClientHandler))
                        {
                            // Client id 42 gives the clients base URL followed by "/42".
                            var Url = Conexion.Url.Clientes + "/" + idcliente;
                            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", LoginPage.usuario.Token);

                            using (var RequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), Url))
                            {
                                // Coordinates go as quoted strings using the device's current
                                // culture number format, built by string concatenation.
                                var Content = "{\"Latitud\":\"" + location.Latitude.ToString()
                                              + "\",\"Longitud\":\"" + location.Longitude.ToString() + "\"}";
                                RequestMessage.Content = new StringContent(Content, System.Text.Encoding.UTF8, "application/json");

                                using (var ResponseMessage = await Client.SendAsync(RequestMessage))
                                {
                                    var JsonString = await ResponseMessage.Content.ReadAsStringAsync();

                                    // Only 200 counts as success; any other status shows the
                                    // failure alert.
                                    if (ResponseMessage.StatusCode == HttpStatusCode.OK)
                                    {
                                        await DisplayAlert("EXITO", "Localización actualizada", "Ok");
                                    }
                                    else
                                    {
                                        await DisplayAlert("ERROR", "Localización NO actualizada", "Ok");
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached both when the position read threw, after its own alert, and when it
                    // returned null.
                    await DisplayAlert("ERROR", "Localización NO actualizada", "Ok");
                }
            }
        }
    }
}
