/*
 * Shows a route menu for the logged-in user, filling header labels from the static
 * LoginPage.usuario and revealing three action buttons only when LoginPage.permisos contains
 * matching permission ids. Each time the page appears it checks the stored API token: if the token
 * is no longer active, it sends the user back to a new login page, and otherwise it swaps in a
 * refreshed token. Two buttons push route list pages onto the navigation stack.
 */
using System;
using System.Linq;
using PrisaRel.Api;
using PrisaRelWAPPUsuarioPermiso;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Rutas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuRutasPage : ContentPage
    {
        public MenuRutasPage()
        {
            InitializeComponent();
            this.empleadoLabel.Text = LoginPage.usuario.Nombre;
            this.fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            this.numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // The buttons start hidden and mostrarMenu only ever shows them, so this order must
            // stay before the call.
            this.buttonRegistrarMaterial.IsVisible = false;
            this.buttonSupervisar.IsVisible = false;
            this.buttonConsultar.IsVisible = false;
            mostrarMenu();
                
        }



        private void mostrarMenu()
        {
            // Each permission is compared against all three ids, so a user holding ids 20 and 22
            // sees the register and consult buttons but not supervise.
            for(int i=0;i<LoginPage.permisos.Count();i++)
            {
                if(LoginPage.permisos[i].IdPermiso==20)
                {
                    this.buttonRegistrarMaterial.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 21)
                {
                    this.buttonSupervisar.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 22)
                {
                    this.buttonConsultar.IsVisible = true;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // si el token de api ya no es valido salimos ele login
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                // Wrapping the login page in a new NavigationPage as MainPage replaces this page's
                // navigation stack.
                App.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // The refreshed token is written back to the shared usuario so later API calls use
                // it.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void buttonMisRutas_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RutasListViewPage());
        }

        private void buttonConsultaRuta_Clicked(object sender, EventArgs e)
        {
        }

        private void buttonRutaZona_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RutasResponsableListViewPage());
        }
    }
}
