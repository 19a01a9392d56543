/*
 * Menu of predefined clients and products whose buttons appear only when the user saved in
 * LoginPage has the matching permissions; each time the page appears, that user's token is checked
 * and either refreshed or the app goes back to login.
 */
using PrisaRel.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRelWAPPUsuarioPermiso;
using System.Linq;
using Xamarin.Essentials;

namespace PrisaRel.Paginas.Predefinidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPredefinidosPage : ContentPage
    {


        public MenuPredefinidosPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Both buttons start hidden, and mostrarMenu only ever turns them on.
            buttonClientes.IsVisible = false;
            buttonProductos.IsVisible = false;

            mostrarMenu();

        }

        private void mostrarMenu()
        {
            // Permission 32 shows the clients button and 33 the products button; a repeated
            // permission just sets it visible again.
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == 32)
                {
                    buttonClientes.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 33)
                {
                    buttonProductos.IsVisible = true;
                }



            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An inactive token clears the user and makes a new login page the navigation root, so
            // Back cannot return here.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // Otherwise the stored token is replaced by its refreshed value.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void buttonClientes_Clicked(object sender, System.EventArgs e)
        {
            // The push is not awaited.
            Navigation.PushAsync(new ConsultaPredefinidosClientesPage());
        }

        private void buttonProductos_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new ConsultaPredefinidosProductosPage());
        }


    }
}
