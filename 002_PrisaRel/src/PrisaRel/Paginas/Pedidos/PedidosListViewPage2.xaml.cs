/*
 * Loads the order list for the logged-in user and shows it in the page's list view. Buscar posts
 * an empty JSON body to the orders search endpoint with the user's bearer token, parses the reply
 * into an array and binds it. It runs from the constructor and again from the search button. The
 * user and token live in the static LoginPage.usuario, which OnAppearing checks and refreshes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Text;
using PrisaRel.Api;
using PrisaRelPedidos;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;

namespace PrisaRel.Paginas.Pedidos
{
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

    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosListViewPage2 : ContentPage
    {

        public ObservableCollection<string> Items { get; set; }

        public PedidosListViewPage2()
        {
            InitializeComponent();
            // Buscar is async void and not awaited, so the constructor returns before the reply
            // arrives, and the request is sent before OnAppearing has checked the token.
            Buscar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!PrisaRel.Api.TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                // An inactive token clears the shared user and replaces the whole navigation stack
                // with a new login page; the return skips the refresh.
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }

            // Later requests read LoginPage.usuario.Token, so they send the token that
            // refrescaToken returns.
            LoginPage.usuario.Token = PrisaRel.Api.TokenHandler.refrescaToken(LoginPage.usuario.Token);
            

        }


        async void Buscar()
        {
            HttpClient client = new HttpClient();
            string url = Conexion.ApiUrl + "/wappclientespedidos/buscar";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", LoginPage.usuario.Token); //AÑADIR EL TOKEN
            StringContent content = new StringContent("", Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, content);
            // A failed status and a null parse show the same alert, and the list keeps whatever it
            // showed before.
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("ERROR", "Usuario no registrado", "Aceptar");
                return;
            }

            var result = response.Content.ReadAsStringAsync().Result;

            PedidoClienteConsultaDatosModel[] lista = PedidoClienteConsultaDatosModel.FromJson(result);

            if (lista == null)
            {
                await DisplayAlert("ERROR", "Usuario no registrado", "Aceptar");
                return;
            }

            // Each search replaces the whole source with a new array rather than changing items in
            // place.
            MyListView.ItemsSource = lista;


        }


        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void btnBuscar_clicked(object sender, EventArgs e)
        {
            // Buscar is not awaited, so repeated clicks can send requests that overlap, and
            // whichever finishes last sets the list.
            Buscar();
        }


    }
}
