/*
 * Builds a visits menu from the logged-in user held in static LoginPage fields. The constructor
 * fills the labels, hides all three action buttons, then mostrarMenu re-shows those the user's
 * permission ids grant. Each time the page appears the token is checked: an inactive one clears
 * the user and restarts at login, otherwise it is refreshed.
 */
using PrisaRel.Api;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Visitas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuVisitasPage : ContentPage
    {

        public MenuVisitasPage()
        {
            InitializeComponent();

            // LoginPage.usuario must already be set; it is read without a null check.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // mostrarMenu only turns buttons on, so a user with none of ids 13, 14 or 15 sees no
            // action buttons.
            buttonRegistrarVisita.IsVisible = false;
            buttonConsultarVisitaEmpleado.IsVisible = false;
            buttonConsultarVisitaCliente.IsVisible = false;
            mostrarMenu();
        }

        private void mostrarMenu()
        {
            // Every permission is tested against all three ids, so list order and duplicates do
            // not matter.
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == 13)
                {
                    buttonRegistrarVisita.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == 14)
                {
                    buttonConsultarVisitaEmpleado.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == 15)
                {
                    buttonConsultarVisitaCliente.IsVisible = true;
                }

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                // Replacing MainPage discards the whole navigation stack, so Back cannot return
                // here.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else 
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        private void buttonRegistrar_Clicked(object sender, EventArgs e)
        {
            // Opens the same list page as buttonConsultarCliente_Clicked, differing only in the
            // argument.
            Navigation.PushAsync(new Clientes.ClientesListViewPage(2));
        }

        private void buttonConsultarEmpleado_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EmpleadosVisitasConsulta());
        }

        private void buttonConsultarCliente_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Clientes.ClientesListViewPage(3));
        }


    }
}
