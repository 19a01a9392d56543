/*
 * Shows the logged-in worker the pending orders assigned to them and lets them act on each one:
 * mark it done, generate a delivery note, get driving directions, or reassign it. The constructor
 * fills the header labels from the static LoginPage.usuario session and calls buscarPedidos.
 * buscarPedidos fetches every pending order, keeps only those assigned to the session's
 * IdTrabajador, sorts them by date and then time, and binds the resulting ItemPedido rows to
 * expedientesListView. Each button handler reads an order id from its CommandParameter, calls
 * PeticionPedidos or opens a popup or map, and reloads the list through buscarPedidos on success.
 * Every path relies on LoginPage.usuario being non-null; on a rejected token it sets the session
 * to null and replaces the main page with the login page.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using PrisaRelPedidoClienteConsultaDatosModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using System.Net;
using PrisaRel.Paginas.Inicio;
using Xamarin.Essentials;

using PrisaRel.Api;
using PrisaRel.Paginas.Clientes;
using PrisaRelPedidosRegistro;
using Acr.UserDialogs;

namespace PrisaRel.Paginas.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosEmpleadoListViewPage : ContentPage
    {
        /// <summary>
        /// Row model bound to the list view, one per order shown. Index is the 1-based position
        /// among the kept orders only. Pedido holds the built text of the order lines plus
        /// observations. Observaciones holds the order's raw Pedido text.
        /// </summary>
        public class ItemPedido
        { 
            public int Index { get; set; }
            public int Id { get; set; }
            public string Prioridad { get; set; }
            public string Cliente { get; set; }
            public string Pedido { get; set; }
            public string Observaciones { get; set; }
            public string Fecha { get; set; }
            public string Hora { get; set; }
            public string latitud { get; set; }
            public string longitud { get; set; }
            public string EmpleadoAsignado { get; set; }
        }

        /// <summary>
        /// pedidos holds every deserialized order, including those of other employees, while items
        /// holds only the rows shown. After any buscarPedidos call both are non-null, because every
        /// failure path resets them to empty lists, so later lookups on items don't hit null.
        /// </summary>
        private List<PedidoClienteConsultaDatosModel> pedidos;
        private List<ItemPedido> items;

        public static int idPedido;

        private bool verPedidoEmpleado;
       
        /// <summary>
        /// Reads LoginPage.usuario directly, so the page must only be created after a successful
        /// login. The work date is shown as day-month-year with dashes.
        /// </summary>
        public PedidosEmpleadoListViewPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            buscarPedidos();

        }

        /// <summary>
        /// Runs each time the page becomes visible, not only on first show. An expired token clears
        /// the session and replaces the whole navigation stack with the login page. The return
        /// keeps the refresh from running on the now-null session. Otherwise the stored token is
        /// swapped for the refreshed one.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        /// <summary>
        /// Rebuilds pedidos and items from the server and rebinds the list. Every outcome ends in
        /// the finally block, so the list view always reflects the current items, even when that
        /// list is empty.
        /// </summary>
        private void buscarPedidos()
        {
            try
            {
                var respuestaHttp = PeticionPedidos.getListaPedidosPendientes(LoginPage.usuario.Token);
                // This branch doesn't return. Unauthorized then matches neither NotFound nor OK,
                // reaches the throw, and the catch also shows the init error alert and empties
                // both lists.
                if (respuestaHttp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                if (respuestaHttp.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                    pedidos = new List<PedidoClienteConsultaDatosModel>();
                    items = new List<ItemPedido>();
                }
                else if (respuestaHttp.StatusCode == HttpStatusCode.OK)
                {
                    // .Result blocks the calling thread until the response body has been read.
                    var json = respuestaHttp.Content.ReadAsStringAsync().Result;
                    pedidos = PedidoClienteConsultaDatosModel.FromJson(json).ToList();
                    items = new List<ItemPedido>();
                    int i = 0;
                    // Sorting happens before numbering, so Index follows date and then time order.
                    // i counts only kept rows, so indices stay consecutive: if only the 1st and
                    // 3rd sorted orders belong to the user, they get Index 1 and 2.
                    foreach (var pedido in pedidos
                        .OrderBy(x => x.pedido.FechaPedido)
                        .ThenBy(x => x.pedido.HoraPedido))
                    {
                        // The per-order try means an order whose data throws, such as a null
                        // pedidoDesglose in the foreach, is skipped silently. The remaining orders
                        // are still listed.
                        try
                        {

                            // Only orders assigned to the logged-in worker are shown; the rest
                            // stay in pedidos but get no row.
                            if (pedido.pedido.IdEmpleadoAsignado == LoginPage.usuario.IdTrabajador)
                            {
                                ItemPedido item = new ItemPedido();
                                item.Index = i+1;
                                item.Id = pedido.pedido.Id;
                                item.Cliente = pedido.pedido.Cliente;
                                item.Fecha = pedido.pedido.FechaPedido.ToString("dd-MM-yyyy");
                                item.Hora = pedido.pedido.HoraPedido.ToString();
                                item.Observaciones = pedido.pedido.Pedido;
                                item.Prioridad = pedido.pedido.Prioridad;
                                item.latitud = pedido.pedido.Latitud;
                                item.longitud = pedido.pedido.Longitud;

                                item.EmpleadoAsignado = pedido.pedido.EmpleadoAsignado;
                                // item.Pedido starts null, and string concatenation treats null as
                                // empty. Lines "2 X" and "1 Y" give "2 de X--1 de Y--". If the
                                // order text is non-empty, a new line with "Obs:" and that text
                                // follows.
                                foreach (var desglose in pedido.pedidoDesglose)
                                {
                                    item.Pedido += desglose.Cantidad + " de " + desglose.Nombre + "--";
                                }
                                if (!string.IsNullOrEmpty(item.Observaciones))
                                {
                                    item.Pedido += "\nObs:" + item.Observaciones;
                                }
                                items.Add(item);
                                i++;
                            }

                        }
                        catch (Exception ex)
                        {

                        }
                    }

                }
                else
                {
                    // Any other status code, Unauthorized included, is sent to the catch below.
                    throw new Exception();
                }

            }
            catch (Exception ex)
            {
                pedidos = new List<PedidoClienteConsultaDatosModel>();
                items = new List<ItemPedido>();
                DisplayAlert("Error", "Error al inicializar los pedidos", "Ok");
                
            }
            finally
            {
                // Clearing the source before reassigning forces the list view to rebuild its rows,
                // since a List raises no change notifications of its own.
                expedientesListView.ItemsSource = null;
                expedientesListView.ItemsSource = items;                    
            }
        }

        private void RemolqueSBar_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        private async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// Rebinds items in the same way as the finally block of buscarPedidos.
        /// </summary>
        private void refrescarListView()
        {
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = items;
        }

        /// <summary>
        /// Marks the tapped order as done, stamped with the device's GPS position and the current
        /// time. The actualizarPedido arguments differ from BtnRegistrarPedido1_Clicked only in the
        /// flag, 1 here and 0 there. The handlers also differ in their NotFound and Forbidden
        /// messages and in what happens on success.
        /// </summary>
        private async void BtnRegistrarVisita_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;

            // The button's CommandParameter carries the order Id. It is parsed before the try, so
            // a bad value is not handled by the catch below.
            int idSelecionado = Convert.ToInt32(button.CommandParameter.ToString());
            
            try
            {
                if (await DisplayAlert("Información", "¿Desea marcar el pedido como realizado?", "Si", "No"))
                {
                    UserDialogs.Instance.ShowLoading("Por favor espere...");
                    Location ubicacion = null;
                    // If no location can be obtained, the exception, or a null reference on
                    // ubicacion, ends in the catch below. Latitude and Longitude are turned into
                    // text with the device culture's decimal separator.
                    ubicacion = await Geolocation.GetLocationAsync(
                        new GeolocationRequest(GeolocationAccuracy.Best)
                    );
                    var respuestaHttp = PeticionPedidos.actualizarPedido(LoginPage.usuario.IdTrabajador,
                                                                        idSelecionado,
                                                                        LoginPage.usuario.FechaTrabajo,
                                                                        DateTime.Now,
                                                                        LoginPage.usuario.IdAlmacen,
                                                                        ubicacion.Latitude.ToString(),
                                                                        ubicacion.Longitude.ToString(),
                                                                        1,
                                                                        LoginPage.usuario.Token);
                    // After the login reset the chain below still runs, so an Unauthorized reply
                    // also reaches the final else and shows the "visit not registered" alert.
                    if (respuestaHttp.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;

                        // Establecer la página de login como página principal
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    if (respuestaHttp.StatusCode == HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                    }
                    else if (respuestaHttp.StatusCode == HttpStatusCode.OK)
                    {
                        var json = respuestaHttp.Content.ReadAsStringAsync().Result;
                        PedidoClienteRegistroConsultaDatosModel respuesta = PedidoClienteRegistroConsultaDatosModel.FromJson(json);

                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Información", "Pedido completado correctamente", "Ok");
                        // Reloading from the server drops the completed order from the list.
                        // buscarPedidos already rebinds the list, and refrescarListView rebinds
                        // the same items again.
                        buscarPedidos();
                        refrescarListView();
                    }
                    else if (respuestaHttp.StatusCode == HttpStatusCode.Forbidden)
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
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
            finally
            {
                // Clears the selection on every path, including a "No" answer to the confirmation.
                expedientesListView.SelectedItem = null;
            }
        }


        /// <summary>
        /// Generates the delivery note for the tapped order through actualizarPedido with flag 0.
        /// On success it opens the client page for the client and ticket returned by the server.
        /// </summary>
        private async void BtnRegistrarPedido1_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;

            int idSelecionado = Convert.ToInt32(button.CommandParameter.ToString());

            try
            {
                if (await DisplayAlert("Información", "¿Desea generar el albarán?", "Si", "No"))
                {
                    UserDialogs.Instance.ShowLoading("Por favor espere...");
                    Location ubicacion = null;
                    ubicacion = await Geolocation.GetLocationAsync(
                        new GeolocationRequest(GeolocationAccuracy.Best)
                    );
                    var respuestaHttp = PeticionPedidos.actualizarPedido(LoginPage.usuario.IdTrabajador,
                                                                        idSelecionado,
                                                                        LoginPage.usuario.FechaTrabajo,
                                                                        DateTime.Now,
                                                                        LoginPage.usuario.IdAlmacen,
                                                                        ubicacion.Latitude.ToString(),
                                                                        ubicacion.Longitude.ToString(),
                                                                        0,
                                                                        LoginPage.usuario.Token);
                    if (respuestaHttp.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;

                        // Establecer la página de login como página principal
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    if (respuestaHttp.StatusCode == HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "El pedido ha sido servido previamente.", "Ok");
                    }
                    else if (respuestaHttp.StatusCode == HttpStatusCode.OK)
                    {
                        var json = respuestaHttp.Content.ReadAsStringAsync().Result;
                        PedidoClienteRegistroConsultaDatosModel respuesta = PedidoClienteRegistroConsultaDatosModel.FromJson(json);

                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Información", "Pedido completado correctamente", "Ok");
                        // The push is discarded rather than awaited, so the list reload below runs
                        // while the client page is opening. respuesta must carry IdCliente and
                        // Ticket, which come from the parsed reply.
                        _ = Navigation.PushAsync(new PrisaRel.Paginas.Clientes.ClientePage(respuesta.IdCliente, null, respuesta.Ticket));
                        buscarPedidos();
                        refrescarListView();
                    }
                    else if (respuestaHttp.StatusCode == HttpStatusCode.Forbidden)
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
        /// Opens the device's map app with driving directions to the tapped order's stored
        /// coordinates. The lookup searches only items, so orders filtered out for other employees
        /// report "not found".
        /// </summary>
        private async void guiar_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;

            int idSelecionado = Convert.ToInt32(button.CommandParameter.ToString());

            ItemPedido pedidoSeleccionado = items.FirstOrDefault(x => x.Id == idSelecionado);

            if(pedidoSeleccionado == null)
            {
                await DisplayAlert("Error", "Pedido no encontrado", "Cerrar");
                return;
            }

            // Empty coordinates are rejected before parsing. Text that is present but not numeric
            // fails inside the try and reaches the catch.
            if (string.IsNullOrEmpty(pedidoSeleccionado.latitud) || string.IsNullOrEmpty(pedidoSeleccionado.longitud))
            {
                await DisplayAlert("Error", "No hay ubicaciones definidas", "Cerrar");
                return;
            }

            try
            {
                await Xamarin.Essentials.Map.OpenAsync(Convert.ToDouble(pedidoSeleccionado.latitud),
                    Convert.ToDouble(pedidoSeleccionado.longitud),
                    new MapLaunchOptions { Name = "Cliente", NavigationMode = NavigationMode.Driving });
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

        /// <summary>
        /// Opens the assignment popup for the tapped order. After the awaited push it reloads the
        /// list; no result is read back from the popup. Unlike the other handlers, the id parse and
        /// the push have no try around them.
        /// </summary>
        private async void BtnAsignarEmpleado_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;

            int idSelecionado = Convert.ToInt32(button.CommandParameter.ToString());


            await PopupNavigation.Instance.PushAsync(new PopUpPedidoPage(idSelecionado), true);
            buscarPedidos();
            refrescarListView();
        }
    }
}
