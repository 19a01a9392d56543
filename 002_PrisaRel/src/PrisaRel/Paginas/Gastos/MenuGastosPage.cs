/*
 * Shows the logged-in user's name, work date and warehouse, reveals the two material buttons only
 * for the matching permission ids, and checks the session token every time the page appears. The
 * constructor reads the static LoginPage state, so that login must have filled it first.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Api;

namespace PrisaRel.Paginas.Gastos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuGastosPage : ContentPage
    {
        public MenuGastosPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Both buttons start hidden so that only mostrarMenu can reveal them, and it must run
            // after this.
            buttonRegistrarMaterial.IsVisible = false;
            buttonConsultarMaterial.IsVisible = false;

            mostrarMenu();
        }

        private void mostrarMenu()
        {
            //si el usuario logueado tiene asignado los permisos para las opciones de esta página, activará los botones
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if(LoginPage.permisos[i].IdPermiso == 16)
                {
                    buttonRegistrarMaterial.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 17)
                {
                    buttonConsultarMaterial.IsVisible = true;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An inactive token clears the user and replaces the whole navigation stack, so Back
            // cannot return here.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // A valid token is swapped for a refreshed one on each appearance.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        void buttonRegistrar_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new GastosPage());
        }

        void buttonConsultar_Clicked(System.Object sender, System.EventArgs e)
        {

        }

    }
}
