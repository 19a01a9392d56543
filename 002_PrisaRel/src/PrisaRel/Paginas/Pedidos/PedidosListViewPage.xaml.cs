/*
 * Shows the pending orders for the logged-in session as a list, and lets the user close an order,
 * generate an albarán, open driving directions to the customer or assign an employee. The
 * constructor fills the header from the static LoginPage.usuario and calls buscarPedidos.
 * buscarPedidos fetches orders through PeticionPedidos, sorts them, projects them into ItemPedido
 * rows held in items, and binds those rows to expedientesListView. Each button handler reads an
 * order id from the button's CommandParameter; the update and assignment handlers then call
 * buscarPedidos again so the list shows what the server now returns. An Unauthorized reply or an
 * inactive token clears the user and replaces the main page with a new login page.
 */
using PrisaRelPedidoClienteConsultaDatosModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using PrisaRel.Paginas.Inicio;
using PrisaRel.Paginas.Clientes;
using PrisaRelPedidosRegistro;
using PrisaRel.Api;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace PrisaRel.Paginas.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosListViewPage : ContentPage
    {
        /// <summary>
        /// Deserialized server models from the last fetch; every path through buscarPedidos
        /// reassigns it, and it becomes an empty list on NotFound or on any error.
        /// </summary>
        private List<PedidoClienteConsultaDatosModel> pedidos;
        /// <summary>
        /// Rows bound to the list view. guiar_Clicked looks orders up by Id in this list, so only
        /// orders currently displayed can be routed to.
        /// </summary>
        private List<ItemPedido> items;
        public static int idPedido;
        /// <summary>
        /// When true, buscarPedidos keeps only orders whose IdEmpleadoAsignado equals the logged-in
        /// IdTrabajador; when false, it shows every order.
        /// </summary>
        private bool verPedidoEmpleado;
        public PedidosListViewPage(bool _verPedidoEmpleado)
        {
            InitializeComponent();
            // Reads LoginPage.usuario directly, so a user must already be logged in before this
            // page is built.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // Must be stored before buscarPedidos runs, because the filter in buscarPedidos reads
            // it.
            verPedidoEmpleado = _verPedidoEmpleado;
            buscarPedidos();
        }

        /// <summary>
        /// Runs on each appearance, including when the user navigates back to this page, so the
        /// token is checked and renewed before further server calls.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //comprobación token válido
            if (TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
            else
            {
                //token caducado
                LoginPage.usuario = null;
                // Replacing MainPage with a fresh NavigationPage drops this page and the whole
                // navigation stack, so the order list can only be reached again after logging in.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
        }

        private void buscarPedidos()
        {
            try
            {
                // The request and the body read below both complete synchronously, because the
                // body is taken through .Result; the page waits until both finish.
                HttpResponseMessage respuesta = PeticionPedidos.getListaPedidosPendientes(LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                // NotFound is treated as an empty result: an alert is shown and empty lists are
                // bound.
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                    pedidos = new List<PedidoClienteConsultaDatosModel>();
                    items = new List<ItemPedido>();
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    string peticion = respuesta.Content.ReadAsStringAsync().Result;
                    // Sorting by FechaPedido then HoraPedido makes Index follow chronological
                    // order. For example, orders on day 1 at 10:00, day 1 at 09:00 and day 2 get
                    // Index 2, 1 and 3.
                    pedidos = PedidoClienteConsultaDatosModel.FromJson(peticion).ToList();
                    items = new List<ItemPedido>();
                    // iteration counts only the rows actually added. With filtering on, Index
                    // stays 1, 2, 3 with no gaps, even when other employees' orders are skipped.
                    int iteration = 0;
                    foreach (var p in pedidos.OrderBy(x => x.pedido.FechaPedido).ThenBy(x => x.pedido.HoraPedido))
                    {
                        // Per-order try: an order whose data throws during projection is left out
                        // and the loop continues. Because iteration increments after Add, the
                        // skipped order takes no Index.
                        try
                        {
                            if (verPedidoEmpleado)
                            {
                                if (p.pedido.IdEmpleadoAsignado == LoginPage.usuario.IdTrabajador)
                                {
                                    ItemPedido item = new ItemPedido();
                                    item.Index = iteration + 1;
                                    item.Id = p.pedido.Id;
                                    item.Cliente = p.pedido.Cliente;
                                    item.Fecha = p.pedido.FechaPedido.ToString("dd-MM-yyyy");
                                    item.Hora = p.pedido.HoraPedido.ToString();
                                    item.Observaciones = p.pedido.Pedido;
                                    item.Prioridad = p.pedido.Prioridad;
                                    item.latitud = p.pedido.Latitud;
                                    item.longitud = p.pedido.Longitud;
                                    item.EmpleadoAsignado = p.pedido.EmpleadoAsignado;
                                    // Each breakdown line is appended as quantity, " de ", name
                                    // and "--". Starting from an empty value, lines (2, A) and (1,
                                    // B) give "2 de A--1 de B--".
                                    foreach (var desglose in p.pedidoDesglose)
                                    {
                                        item.Pedido = item.Pedido + desglose.Cantidad + " de " + desglose.Nombre + "--";
                                    }
                                    // The order's own text is kept in Observaciones. It is also
                                    // appended after the breakdown, on a new line prefixed "Obs:",
                                    // but only when it is not empty.
                                    if (!String.IsNullOrEmpty(item.Observaciones))
                                    {
                                        item.Pedido = item.Pedido + "\nObs:" + item.Observaciones;
                                    }
                                    items.Add(item);
                                    iteration++;
                                }
                            }
                            else
                            {
                                // Same projection as the filtered branch, applied to every order.
                                ItemPedido item = new ItemPedido();
                                item.Index = iteration + 1;
                                item.Id = p.pedido.Id;
                                item.Cliente = p.pedido.Cliente;
                                item.Fecha = p.pedido.FechaPedido.ToString("dd-MM-yyyy");
                                item.Hora = p.pedido.HoraPedido.ToString();
                                item.Observaciones = p.pedido.Pedido;
                                item.Prioridad = p.pedido.Prioridad;
                                item.latitud = p.pedido.Latitud;
                                item.longitud = p.pedido.Longitud;
                                item.EmpleadoAsignado = p.pedido.EmpleadoAsignado;
                                foreach (var desglose in p.pedidoDesglose)
                                {
                                    item.Pedido = item.Pedido + desglose.Cantidad + " de " + desglose.Nombre + "--";
                                }
                                if (!String.IsNullOrEmpty(item.Observaciones))
                                {
                                    item.Pedido = item.Pedido + "\nObs:" + item.Observaciones;
                                }
                                items.Add(item);
                                iteration++;
                            }
                        }catch(Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Any status not handled as NotFound or OK reaches this throw, so the catch
                    // below resets both lists and shows the generic alert.
                    throw new Exception();
                }
            }
            catch (System.Exception)
            {
                pedidos = new List<PedidoClienteConsultaDatosModel>();
                items = new List<ItemPedido>();
                DisplayAlert("Error", "Error al inicializar los pedidos", "Ok");
            }
            finally
            {
                // Setting ItemsSource to null first makes the list view rebind even when the same
                // list instance is assigned again. This runs after success and failure alike, so
                // the view always reflects items.
                expedientesListView.ItemsSource = null;
                expedientesListView.ItemsSource = items;
            }
        }

        private void RemolqueSBar_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
        /// <summary>
        /// Rebinds the current items without fetching anything; the handlers call it right after
        /// buscarPedidos.
        /// </summary>
        private void refrescarListView()
        {
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = items;
        }
        async void BtnRegistrarVisita_Clicked(object sender, EventArgs e)
        {
            // The order id is parsed before the try, so a missing or non-numeric CommandParameter
            // throws outside this handler's error handling.
            int id_pedido = Convert.ToInt32(((Button)sender).CommandParameter.ToString());
            try
            {
                bool answer = await DisplayAlert("Información", "¿Desea marcar el pedido como realizado?", "Si", "No");
                if (answer)
                {
                    UserDialogs.Instance.ShowLoading("Por favor espere...");
                    Location position = null;
                    // The location is requested at Best accuracy, after the user confirms and
                    // while the loading dialog is shown. Its latitude and longitude are sent as
                    // strings with the update.
                    position = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                    // The final argument 1 is what separates this call from the one in
                    // BtnRegistrarPedido1_Clicked, which sends 0 for the same order.
                    HttpResponseMessage respuesta = PeticionPedidos.actualizarPedido(LoginPage.usuario.IdTrabajador, id_pedido, LoginPage.usuario.FechaTrabajo, DateTime.Now, LoginPage.usuario.IdAlmacen, position.Latitude.ToString(), position.Longitude.ToString(), 1, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string peticion = respuesta.Content.ReadAsStringAsync().Result;
                        PedidoClienteRegistroConsultaDatosModel _respuesta = PedidoClienteRegistroConsultaDatosModel.FromJson(peticion);
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Información", "Pedido completado correctamente", "Ok");
                        // After a successful update the list is fetched again, so it shows the
                        // server's current pending orders.
                        buscarPedidos();
                        refrescarListView();
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No hay productos disponibles.", "Ok");
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No se ha registrado la visita.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the location lookup or from deserialization,
                // hides the loading dialog so it does not stay on screen. A generic alert follows.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
            finally
            {
                // Clears the list selection in every outcome, including when the user answers No.
                expedientesListView.SelectedItem = null;
            }
        }
        /// <summary>
        /// Same flow as BtnRegistrarVisita_Clicked, with four differences: it asks about generating
        /// the albarán, requests High accuracy, sends 0 as the final flag, and on OK opens
        /// ClientePage with the customer id and Ticket from the reply.
        /// </summary>
        async void BtnRegistrarPedido1_Clicked(object sender, EventArgs e)
        {
            int id_pedido = Convert.ToInt32(((Button)sender).CommandParameter.ToString());
            try
            {
                bool answer = await DisplayAlert("Información", "¿Desea generar el albarán?", "Si", "No");
                if (answer)
                {
                    UserDialogs.Instance.ShowLoading("Por favor espere...");
                    Location position = null;
                    position = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High));
                    HttpResponseMessage respuesta = PeticionPedidos.actualizarPedido(LoginPage.usuario.IdTrabajador, id_pedido, LoginPage.usuario.FechaTrabajo, DateTime.Now, LoginPage.usuario.IdAlmacen, position.Latitude.ToString(), position.Longitude.ToString(), 0, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        // In this flow NotFound is reported as the order having already been
                        // served.
                        await DisplayAlert("Error", "El pedido ha sido servido previamente.", "Ok");
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string peticion = respuesta.Content.ReadAsStringAsync().Result;
                        PedidoClienteRegistroConsultaDatosModel _respuesta = PedidoClienteRegistroConsultaDatosModel.FromJson(peticion);
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Información", "Pedido completado correctamente", "Ok");
                        // PushAsync is not awaited, so the list reload below runs while
                        // ClientePage is being opened.
                        Navigation.PushAsync(new ClientePage(_respuesta.IdCliente, null, _respuesta.Ticket));
                        buscarPedidos();
                        refrescarListView();
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No hay stock disponible.", "Ok");
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No se ha registrado la visita.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
            finally
            {
                expedientesListView.SelectedItem = null;
            }
        }
        /// <summary>
        /// Opens the device's maps app with driving directions to the coordinates stored on the
        /// tapped order's row.
        /// </summary>
        private async void guiar_Clicked(object sender, EventArgs e)
        {
            int id = Convert.ToInt32(((Button)sender).CommandParameter.ToString());
            ItemPedido item = items.FirstOrDefault(x => x.Id == id);

            if (item == null)
            {
                await DisplayAlert("Error", "Pedido no encontrado", "Cerrar");
            }
            else
            {
                // Coordinates are stored as strings. If either one is empty, the map is not opened
                // and an alert is shown instead.
                if (String.IsNullOrEmpty(item.latitud) || String.IsNullOrEmpty(item.longitud))
                {
                    await DisplayAlert("Error", "No hay ubicaciones definidas", "Cerrar");
                }
                else
                {
                    try
                    {
                        await Map.OpenAsync(Convert.ToDouble(item.latitud), Convert.ToDouble(item.longitud), new MapLaunchOptions
                        {
                            Name = "Cliente",
                            NavigationMode = NavigationMode.Driving
                        });
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                    }
                    finally
                    {
                        expedientesListView.SelectedItem = null;
                    }
                }
            }
        }
        async void BtnAsignarEmpleado_Clicked(object sender, EventArgs e)
        {
            int id_pedido = Convert.ToInt32(((Button)sender).CommandParameter.ToString());

            // The popup is pushed with animation. Once that await completes, the list is fetched
            // again and rebound.
            await PopupNavigation.Instance.PushAsync(new PopUpPedidoPage(id_pedido),true);
            buscarPedidos();
            refrescarListView();

        }
    }
}
