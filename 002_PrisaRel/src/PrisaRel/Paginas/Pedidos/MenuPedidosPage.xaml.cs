/*
 * Shows an orders menu for the logged-in user, taking the user and permission data from static
 * fields on LoginPage. The header labels are filled from LoginPage.usuario, and the three
 * navigation buttons are hidden, then revealed according to the permission ids in
 * LoginPage.permisos. Each time the page appears, the token is checked: if it is inactive, the
 * user is sent back to login, otherwise the token is replaced by a refreshed one. Each button
 * pushes its list page onto the current navigation stack.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using PrisaRelWAPPUsuarioPermiso;
using PrisaRel.Api;


namespace PrisaRel.Paginas.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPedidosPage : ContentPage
    {

        public MenuPedidosPage()
        {
          

            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // All buttons start hidden because mostrarMenu only ever sets visibility to true, so a
            // user without permission 11, 12 or 30 sees none of them.
            buttonPedidos.IsVisible = false;
            buttonPendientes.IsVisible = false;
            buttonMisPedidos.IsVisible = false;
            mostrarMenu();

        
        }

        void mostrarMenu()
        {
            // Repeated permission ids are harmless, since a match only shows a button again.
            for (int i = 0; i < LoginPage.permisos.Count(); i++)  // recorremos la lista de los permisos del usuario
            {
                if (LoginPage.permisos[i].IdPermiso == 11)
                {
                    buttonPedidos.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 12)
                {
                    buttonPendientes.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 30)
                {
                    buttonMisPedidos.IsVisible = true;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On an inactive token, the user is cleared and MainPage becomes a new login
            // NavigationPage, which drops this page's navigation stack.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // Each appearance stores the refreshed token back on the shared user.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        void buttonPendientes_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync((new PedidosListViewPage(false)));
        }

        void buttonPedidos_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync((new PrisaRel.Paginas.Clientes.ClientesListViewPage(1)));
        }
        void buttonMisPedidos_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync((new PedidosEmpleadoListViewPage()));
        }
    }
}
