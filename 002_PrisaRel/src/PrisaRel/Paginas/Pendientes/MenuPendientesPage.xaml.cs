/*
 * Shows the logged-in user's name, work date and vehicle number, and reveals the Clientes and
 * Ventas buttons only for matching permission IDs. All data comes from static state on LoginPage,
 * which must be filled before this page is built. Each time the page appears, an inactive token
 * sends the user back to login, and an active one is refreshed.
 */
using PrisaRel.Api;
using PrisaRelWAPPUsuarioPermiso;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPendientesPage : ContentPage
    {
        public MenuPendientesPage()
        {
            InitializeComponent();
            empleadoLabel.Text = LoginPage.usuario.Nombre; // Usuario logueado
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy"); // fecha de trabajo
            numVehiculoLabel.Text = LoginPage.usuario.Almacen; // numero de vehiculo que esta usando
            // Both buttons start hidden so mostrarMenu only has to switch them on; with no
            // matching permission they stay hidden.
            buttonClientes.IsVisible = false; // ocultamos clientes
            buttonVentas.IsVisible = false;
            mostrarMenu();
        }

        /// <summary>
        /// Muestra las opciones del menu
        /// </summary>
        private void mostrarMenu()
        {
            // Every permission is checked and repeated IDs are harmless, so order does not matter;
            // for example, IDs {5, 19} show only Ventas.
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == 18)
                {
                    buttonClientes.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 19)
                {
                    buttonVentas.IsVisible = true;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // si token inactivo salimos directamente a la pagina de login
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                // Replacing MainPage drops the whole navigation stack, so back navigation cannot
                // return here.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else // si esta activo refrescamos el token
            {
                // The refreshed token is written back so later checks use it.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void ButtonPedidos_Clicked(object sender, EventArgs e)
        {

        }

        private void buttonRutas_Clicked(object sender, EventArgs e)
        {

        }

        private void buttonAlmacenes_Clicked(object sender, EventArgs e)
        {
        }

        private void buttonVentas_Clicked(object sender, EventArgs e)
        {
        }

        private void buttonVisitas_Clicked(object sender, EventArgs e)
        {

        }

        private void buttonHistorico_Clicked(object sender, EventArgs e)
        {

        }

        private void buttonClientes_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new PendientesClientesConsultaPage());
        }
    }
}
