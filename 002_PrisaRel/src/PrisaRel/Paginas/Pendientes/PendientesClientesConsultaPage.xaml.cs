/*
 * Loads the user's pending entries and shows one row per client with a count of distinct tickets.
 * The constructor fills the header labels from LoginPage.usuario and loads the list, so that user
 * must already be set. OnAppearing checks the token each time the page is shown. Tapping a row
 * opens PendientesPage for that client's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Api;

namespace PrisaRel.Paginas.Pendientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendientesClientesConsultaPage : ContentPage
    {
        public class Items
        {
            public int id { get; set; }
            public string nombre { get; set; }
            public int cantidad { get; set; }
            public string ticket { get; set; }
        }

        List<PrisaRelWAPPPendientes.WAPPPendientesModel> datos = new List<PrisaRelWAPPPendientes.WAPPPendientesModel>();

        private List<Items> pendientes = new List<Items>();

        public PendientesClientesConsultaPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            refreshPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An expired token clears the user and replaces the whole navigation stack with the
            // login page; otherwise the stored token is swapped for a refreshed one.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                //si el token esta caducado
                LoginPage.usuario = null;
                App.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
                // si no refrescamos el token
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);

        }

        private void refreshPage()
        {
            // Emptying the list first keeps rows from piling up on a reload, and leaves it empty
            // if the request fails.
            pendientes.Clear();

            var respuesta = PeticionPendientes.getListaPendientesTodos(LoginPage.usuario.Token);

            if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
            {

                // Blocks the calling thread until the body is read.
                string Contenido = respuesta.Content.ReadAsStringAsync().Result;

                datos = PrisaRelWAPPPendientes.WAPPPendientesModel.FromJson(Contenido).ToList();

                // One set shared by all clients, so a ticket already counted for one client is not
                // counted again for another.
                var tickets = new HashSet<string>();

                foreach (var dato in datos)
                {
                    var result = pendientes.FirstOrDefault(e => e.id == dato.IdCliente);

                    if (result == null)
                    {

                        result = new Items();

                        result.id = dato.IdCliente;
                        result.nombre = dato.Cliente;
                        result.cantidad = 1;
                        // Only the first row's ticket is kept for each client.
                        result.ticket = dato.Ticket;

                        pendientes.Add(result);
                        tickets.Add(dato.Ticket);

                    }
                    else
                    {
                        // For example, rows for client 5 with tickets A, A, B give cantidad 2.
                        if (tickets.Add(dato.Ticket))
                        {
                                result.cantidad = result.cantidad + 1;
                        }
                       
                    }


                }
            }

            // Setting null first makes the next assignment a real change, since the same list
            // instance is bound each time.
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = pendientes;
        }

        private async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var expedientes = e.Item as Items;
            if (expedientes != null)
            {
                await Navigation.PushAsync(new PendientesPage(expedientes.id));
            }
        }
    }
}
