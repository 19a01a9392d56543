/*
 * Fetches the signed-in user's routes from the web API and lists them, on page creation and on
 * each search button press. Both paths run Buscar, which posts the user id with the login token
 * and binds the parsed response; tapping a row opens a map page for that route.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using PrisaRel.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRelRutas;

namespace PrisaRel.Paginas.Rutas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class RutasListViewPage : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }

        public RutasListViewPage()
        {
            InitializeComponent();
            // Buscar is async void, so the constructor returns before the request finishes and the
            // list fills in later.
            this.Buscar();
        }

        private async void Buscar()
        {
            var client = new HttpClient();
            var url = Conexion.ApiUrl + "/wappRutas/buscar";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", LoginPage.usuario.Token);
            // The body is just the id as text, so an id of 42 sends 42.
            var StringContent = new StringContent(LoginPage.usuario.Id.ToString(), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, StringContent);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("ERROR", "No hay rutas disponibles", "Aceptar");
                return;
            }
            var responseFromServer = response.Content.ReadAsStringAsync().Result;

            var result = RutasModel.FromJson(responseFromServer);
            // On either failure the alert shows and the list keeps its previous items.
            if (result == null)
            {
                 await DisplayAlert("ERROR", "No hay rutas disponibles", "Aceptar");
                return;
            }

            
            MyListView.ItemsSource = result;

        }


        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // An item of another type would make ruta null here.
            RutasModel ruta = e.Item as RutasModel;
            await Navigation.PushAsync(new Mapa.MapaPage(ruta));

        }

        private void btnBuscar_clicked(object sender, EventArgs e)
        {
           this.Buscar();
        }
    }
}
