/*
 * Lets the user assign an internal worker to the order whose id the popup receives. The
 * constructor fetches a short list of internal users with the logged-in user's token and keeps it
 * in a field. When the popup appears, their names are added to the picker in list order, so picker
 * index i is the same person as list entry i. Accepting sends the chosen worker's id and the order
 * id to the server and closes the popup on success. An Unauthorized reply to either request clears
 * the session and replaces the main page with a login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using PrisaRel.Api;
using System.Net;

namespace PrisaRel.Paginas.Inicio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PopUpPedidoPage : PopupPage
    {
        private int idPedido=0;
        /// <summary>
        /// Starts empty, so if the fetch fails or returns NotFound the picker gets no items and
        /// accepting stops at the no-selection check.
        /// </summary>
        private List<PrisaRelUsuariosInternosCorto.UsuariosInternosCortoModel> empleados= new List<PrisaRelUsuariosInternosCorto.UsuariosInternosCortoModel>();

        public PopUpPedidoPage(int _idPedido)
        {
            InitializeComponent();
            this.idPedido = _idPedido;
            // Runs in the constructor, before the popup is shown, so the list is ready by the time
            // OnAppearing fills the picker.
            buscarEmpleados();
        }

        private void buscarEmpleados()
        {
            try
            {
                // The request is synchronous, and the body below is read with .Result, so the
                // calling thread waits for the server. If LoginPage.usuario is null, reading Token
                // throws and the catch shows the generic alert.
                System.Net.Http.HttpResponseMessage respuesta = PeticionPedidos.getListaUsuariosCortos(LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // The alert is not awaited, so the session is cleared and the login page
                    // replaces the main page right away.
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                // Only NotFound and OK change anything here; any other status leaves the list
                // empty with no message.
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string JSON = respuesta.Content.ReadAsStringAsync().Result;
                    // Replaces the whole list. Its order fixes which worker each picker index
                    // refers to.
                    empleados = PrisaRelUsuariosInternosCorto.UsuariosInternosCortoModel.FromJson(JSON).ToList();  
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al inicializar los usuarios", "Ok");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // relleno los picker
            foreach (PrisaRelUsuariosInternosCorto.UsuariosInternosCortoModel model in empleados)
            {
                // Names are added in list order; AceptarButton_Clicked relies on this to map the
                // selected index back to a worker.
                PickerAlmacen.Items.Add(model.Nombre);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }
        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }
        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }
        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        // ### Overrided methods which can prevent closing a popup page ###
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Closes the popup without sending anything to the server.
        /// </summary>
        private async void CerrarButton_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private void AceptarButton_Clicked(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means no worker was chosen, so no request is sent.
            if (PickerAlmacen.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Selecciona el trabajador", "OK");
                return;
            }
            else
            {
                // For example, picking the third name (index 2) sends empleados[2].IdTrabajador.
                int idTrabajadorAlmacen = empleados[PickerAlmacen.SelectedIndex].IdTrabajador;
                try
                {
                    System.Net.Http.HttpResponseMessage respuesta = PeticionPedidos.actualizaEmpleadoPedido(idTrabajadorAlmacen, idPedido, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        DisplayAlert("ERROR", "No se peuden actualiazr los datos", "OK");
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The popup closes only when the server answers OK; the call is not
                        // awaited.
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.Conflict)
                    {
                        // On Conflict the response body is shown to the user as the error text.
                        string mensaje = respuesta.Content.ReadAsStringAsync().Result;
                        DisplayAlert("ERROR", mensaje, "OK");
                    }
                    else
                    {
                        // Any status not handled above raises an exception, which the catch
                        // reports to the user with an alert.
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    DisplayAlert("ERROR", "Error al actualizar los datos", "OK");
                }
            }     
        }
    }
}
