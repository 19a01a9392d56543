/*
 * Shows options for one client, where a single button either opens driving directions to the
 * client's stored coordinates or, if none are stored, captures the device's position and sends it
 * to the server. The button caption doubles as the page's mode flag: the constructor sets it from
 * the client's latitude, the click handler branches on it, and a confirmed server update switches
 * it. The client model passed in is shared with the caller and updated in place, so later
 * navigation uses the new coordinates.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using PrisaRel.Api;
using PrisaRelClientes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.ClientesOpciones
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientesOpcionesPage : ContentPage
    {
        /// <summary>
        /// Kept for the page's lifetime and mutated after a successful update, so the caller's
        /// instance sees the new coordinates too.
        /// </summary>
        private readonly ClientesModel _cliente;
        public ClientesOpcionesPage(ClientesModel cliente)
        {
            InitializeComponent();
            _cliente = cliente;
            // Only the latitude is checked; a client with a latitude but an empty longitude still
            // gets "Guiar".
            if (string.IsNullOrEmpty(_cliente.Latitud))
            {
                buttonGuiar.Text = "Asignar ubicación";
            }
            else
            {
                buttonGuiar.Text = "Guiar";
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        private void Button1_Clicked(object sender, EventArgs e)
        {

        }

        private void Button2_Clicked(object sender, EventArgs e)
        {

        }

        private void ButtonGuiar_Clicked(object sender, EventArgs e)
        {
            // Compares against the exact caption string, so changing either caption literal here
            // or in the constructor breaks the branch.
            if(buttonGuiar.Text == "Guiar")
            {
                mapa();
            }
            else
            {
                asignarLocalizacion();
            }
        }
        /// <summary>
        /// async void: a failure of geolocation or of the HTTP call shows an alert.
        /// </summary>
        public async void asignarLocalizacion()
        {
            // Declining the prompt returns without requesting location or contacting the server.
            var action = await DisplayAlert("Asignar Localización", "Se va a asignar la ubicacón actual\n¿Desea asignarla?", "Si", "No");
            if (action)
            {
                try
                {
                // Best accuracy may take longer than the Medium request used for navigation; a
                // null result aborts before any HTTP call.
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                if (location == null)
                {
                    await DisplayAlert("ERROR", "Localización NO actualizada", "Ok");
                    return;
                }
                // The caption switches to "Guiar" only once the server confirms the update.
                using (HttpClientHandler ClientHandler = new HttpClientHandler())
                {
                    using (HttpClient Client = new HttpClient(ClientHandler))
                    {
                        // Targets the single client record by its Id.
                        var url = Conexion.AddUrlParameter(Conexion.Url.Clientes, "Id", _cliente.Id.ToString());
                        // Relies on LoginPage.usuario already holding a token, so login must have
                        // completed before this page is used.
                        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", LoginPage.usuario.Token);
                        var httpVerb = new HttpMethod("PATCH");
                        // Formación de la solicitud http
                        using (HttpRequestMessage RequestMessage = new HttpRequestMessage(httpVerb, url))
                        {

                            // Coordinates are formatted with the current culture and sent as JSON
                            // strings, e.g. {"Latitud":"19.43","Longitud":"-99.13"}.
                            string Body = "{\"Latitud\":\"" + location.Latitude.ToString() + "\",\"Longitud\":\"" + location.Longitude.ToString() + "\"}";
                            // Embutimos los parámetros en el cuerpo de la Solicitud Http
                            RequestMessage.Content = new StringContent(Body, Encoding.UTF8, "application/json");

                            // Hace la petición http con el verbo indicado con el cuerpo formado y la cabecera agregada
                            using (HttpResponseMessage ResponseMessage = await Client.SendAsync(RequestMessage))
                            {
                                // Obtenemos la respuesta
                                string Response = await ResponseMessage.Content.ReadAsStringAsync();

                                // Only 200 counts as success; any other status, including other
                                // 2xx codes, shows the error alert.
                                if (ResponseMessage.StatusCode == HttpStatusCode.OK)
                                {
                                    await DisplayAlert("EXITO", "Localización actualizada", "Ok");
                                    buttonGuiar.Text = "Guiar";
                                    _cliente.Longitud = location.Longitude.ToString();
                                    _cliente.Latitud = location.Latitude.ToString();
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
                catch (Exception)
                {
                    // Covers permission denial, disabled location services and network failures
                    // alike.
                    await DisplayAlert("ERROR", "Localización NO actualizada", "Ok");
                }
            }
        }

        public async void mapa()
        {
            try
            {
            // The device location is requested, so a denied permission or disabled location
            // service throws into the catch.
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
            // Parses the stored strings with the current culture; a value that is not a number
            // throws and ends in the same alert.
            await Map.OpenAsync(Convert.ToDouble(_cliente.Latitud), Convert.ToDouble(_cliente.Longitud), new MapLaunchOptions
            {
                Name = "Cliente",
                NavigationMode = NavigationMode.Driving,
            });
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
            }
        }
    }
}
