/*
 * Loads the routes assigned to the logged-in user from a web API and shows them in a list. Tapping
 * an entry builds a route model from it and opens a map page for that route. The fetch runs when
 * the page is built and again on each press of the search button.
 */
using PrisaRel.Paginas.Mapa;
using PrisaRelRutas;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Rutas
{
    public partial class RutasResponsableListViewPage : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }


        public RutasResponsableListViewPage()
        {

            InitializeComponent();

            // Buscar is async void and not awaited, so the constructor returns before the list is
            // filled.
            Buscar();
        }

        private async void Buscar()
        {

            HttpClient httpClient = new HttpClient();
            var uri = Api.Conexion.ApiUrl + "/wapprutasresponsables/buscar";

            // Uses the bearer token and id of LoginPage.usuario, so a user must be logged in
            // before this page opens.
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", LoginPage.usuario.Token);

            // The body is just the user's id as text; an id of 42 sends the body 42.
            var content = new StringContent(LoginPage.usuario.Id.ToString(), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await httpClient.PostAsync(uri, content);

            // On a failed status, an alert is shown and the list keeps what it had.
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("ERROR", "No hay rutas disponibles", "Aceptar");
                return;
            }

            // Reads the body of a successful response.
            string ret = response.Content.ReadAsStringAsync().Result;

            //deserializar

            WAPPRutasResponsables.WAPPRutasResponsablesModel[] objeto = WAPPRutasResponsables.WAPPRutasResponsablesModel.FromJson(ret);


            // A null result from deserializing gets the same alert as a failed request.
            if (objeto == null)
            {
                await DisplayAlert("ERROR", "No hay rutas disponibles", "Aceptar");
                return;
            }

            // Binding the new array replaces any rows from an earlier search.
            MyListView.ItemsSource = objeto;
        }

        //si doy al boton del listado me doy el item de la lineas
        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            var tt = BindingContext;

            // Items of any other type become null through the as cast.
            WAPPRutasResponsables.WAPPRutasResponsablesModel itemTap = e.Item as WAPPRutasResponsables.WAPPRutasResponsablesModel;

            //me creo un objeto ruta
            RutasModel dato = new RutasModel();
            // Only the route id and active flag are taken from the tapped item.
            dato.Id = itemTap.IdRuta;
            dato.Activo= itemTap.ActivoRuta;
            dato.IdTrabajador = dato.IdTrabajador;
            dato.IdUsuarioInterno = dato.IdUsuarioInterno;
            dato.Nombre = dato.Nombre;
            dato.NombreEmpleado = dato.NombreEmpleado;
            await Navigation.PushAsync(new MapaPage(dato));




        }

        private void btnBuscar_clicked(object sender, EventArgs e)
        {
            // Runs the same fetch as the constructor, refreshing the list.
            Buscar();
        }
    }
}
