/*
 * Builds a query menu for the logged-in user from the static LoginPage.usuario and
 * LoginPage.permisos, so both must be set before this page is created. It shows the user's name,
 * work date and warehouse, hides every query button, then shows buttons by role and by permission.
 * Each time the page appears it checks the token and either sends the user back to login or
 * refreshes the token. Each handler pushes its own query page onto the navigation stack.
 */
using PrisaRel.Api;
using PrisaRelWAPPUsuarioPermiso;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Paginas.Almacenes;
using PrisaRel.Paginas.Facturas;

namespace PrisaRel.Paginas.Consulta
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsultaPage : ContentPage
	{

        public ConsultaPage()
        {

            InitializeComponent();
            
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            // Formats the date as day-month-year, for example 05-03-2024.
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Every button starts hidden so that only the role check and the permission loop below
            // can show one.
            buttonVentas.IsVisible = false;
            buttonPedidos.IsVisible = false;
            buttonResumenTotal.IsVisible = false;
            buttonFacturasPendientes.IsVisible = false;
            buttonConsultaAlbaranes.IsVisible = false;


            // The else branch hides the button, but mostrarMenu runs afterwards and can still show
            // it when the permission list grants it.
            if (LoginPage.usuario.IdRol == 1)//Si el rol es el admin(ventas), el botón aparecerá como visible
            {
                buttonResumenTotal.IsVisible = true;
            }
            else
            {
                buttonResumenTotal.IsVisible = false;
            }
            mostrarMenu();
            
        }

        /// <summary>
        /// Checks every permission against each button's permission code on its own. Buttons are
        /// only ever turned on here, so duplicate permissions are harmless and an empty list leaves
        /// the earlier visibility unchanged.
        /// </summary>
        private void mostrarMenu() {
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == (int)PrisaRel.Api.PermisosEldarix.PERMISO_CONSULTA_VENTA_USUARIO)
                {
                    buttonVentas.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == (int)PrisaRel.Api.PermisosEldarix.PERMISO_CONSULTA_PEDIDO_USUARIO)
                {
                    buttonPedidos.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == (int)PrisaRel.Api.PermisosEldarix.PERMISO_CONSULTA_RESUMEN_TOTAL_USUARIO)
                {
                    buttonResumenTotal.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == (int)PrisaRel.Api.PermisosEldarix.PERMISO_CONSULTA_FACTURAS_USUARIO)
                {
                    buttonFacturasPendientes.IsVisible = true;
                }

                if (LoginPage.permisos[i].IdPermiso == (int)PrisaRel.Api.PermisosEldarix.PERMISO_CONSULTA_ALBARANES_USUARIO)
                {
                    buttonConsultaAlbaranes.IsVisible = true;
                }
         
            }
        }

        /// <summary>
        /// Runs on every appearance, including a return from a pushed page, so the token is
        /// refreshed on each visit.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            //COMPROBACIÓN DE QUE EL TOKEN EXISTE Y NO HA CADUCADO
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                // The user is cleared before the main page is replaced with a new navigation stack
                // rooted at LoginPage.
                LoginPage.usuario = null;

                //Le mandamos a la página de Login
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            } 
            else
            {
                //Cuando accedemos a una pantalla de la APP refrescamos el token
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }              
        }
        
        /// <summary>
        /// The orders button opens ResumenConsultaPage, not a page named after orders.
        /// </summary>
        private void ButtonPedidos_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ResumenConsultaPage());
        }

        private void buttonRutas_Clicked(object sender, EventArgs e)
        {

        }

        private void buttonAlmacenes_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AlmacenesPage());
        }

        private void buttonVentas_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new VntasConsultasPage());
        }

        private void buttonFacturas_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FacturasPendientesPage());
        }

        private void buttonResumenTotal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ResumenTotalConsultaPage());
        }

        private void buttonConsultaAlbaranes_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ConsultaAlbaranesPage());
        }
    }
}
