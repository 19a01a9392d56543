/*
 * Materials menu page that shows the logged-in user's name, work date and warehouse from the
 * static LoginPage.usuario, and reveals the register and query buttons from the static
 * LoginPage.permisos list. Each time the page appears it checks the stored token, resetting to a
 * new login page when inactive, otherwise storing a refreshed token. The buttons push the matching
 * materials pages.
 */
using System;
using System.Linq;

using PrisaRelWAPPUsuarioPermiso;

using PrisaRel.Api;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Materiales

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMaterialPage : ContentPage
    {
        public MenuMaterialPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Both buttons start hidden, so mostrarMenu only has to switch them on; a user with
            // neither permission 26 nor 27 sees neither.
            buttonRegistrar.IsVisible = false;
            buttonConsultar.IsVisible = false;
            mostrarMenu();
        }


        private void mostrarMenu()
        {
            // Scans every permission, so order and duplicate ids don't matter.
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == 26)
                {
                    buttonRegistrar.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 27)
                {
                    buttonConsultar.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Runs again whenever a pushed page is popped back to this one.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // comprobamos que el token es valido
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                // borramos los datos del usuario
                LoginPage.usuario = null;
                // navegamos a login page
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // solicitamos un nuevo token y le guardamos
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void buttonRegistrar_Clicked(object sender, EventArgs e)
        {

            Navigation.PushAsync(new MaterialesPage());
        }

        private void buttonConsultar_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ConsultaMaterialPage());
        }
    }
}
