/*
 * Implements a popup where the user enters a code that is resolved to a server address. The
 * constructor fills the text box from the saved "codigo" property. Accept sends the code to
 * Api.PeticionURL.getURL and, on HTTP 200, stores the returned address as "server" and the code as
 * "codigo" in Application.Current.Properties, saves them, points Api.Conexion at the address and
 * closes the popup. The lifecycle and animation overrides only call the base class.
 */
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Net;
using System.Net.Http;

using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PrisaRel.Paginas.Configuracion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpConfiguracionPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopUpConfiguracionPage()
        {
            InitializeComponent();
            // Shows the last accepted code when the popup reopens, or an empty box when no code
            // has been saved yet.
            if (!Application.Current.Properties.ContainsKey("codigo"))
            {
                txtServidor.Text = "";
            }
            else
            {
                txtServidor.Text = Application.Current.Properties["codigo"].ToString();
            }
            
            
        }
        /// <summary>
        /// This override and the ones below it only pass through to the base popup and add no
        /// behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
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


        // invocado cuando se presiona en el fondo de PopUpPage
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Close always dismisses the popup; an empty box only adds an error alert before closing.
        /// </summary>
        private async void CerrarButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtServidor.Text))
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            else {
                DisplayAlert("ERROR", "Código no válido", "OK");
                await PopupNavigation.Instance.PopAsync(true);
                
            }
           
        }

        /// <summary>
        /// Accept only dismisses the popup when the server answers 200, so the user can retry after
        /// a rejected code.
        /// </summary>
        private void AceptarButton_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtServidor.Text))
            {
                // The request runs synchronously and only its status code decides success; the
                // body is read after the check.
                HttpResponseMessage serverUrl = Api.PeticionURL.getURL(txtServidor.Text);
                if (serverUrl.StatusCode == HttpStatusCode.OK)
                {
                    // Quote characters are stripped from the body, so a response of "abc" with
                    // quotes is stored as abc.
                    Application.Current.Properties["server"] = serverUrl.Content.ReadAsStringAsync().Result.Replace("\"","");
                    Application.Current.Properties["codigo"] = txtServidor.Text;
                    Application.Current.SavePropertiesAsync();
                    Api.Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());
                    PopupNavigation.Instance.PopAsync(true);
                }
                else {
                    // On a rejected code the stored "server" value is left unchanged and the
                    // connection is restored to it, if one exists.
                    DisplayAlert("ERROR", "Código no válido", "OK");
                    Application.Current.SavePropertiesAsync();
                    if (Application.Current.Properties.ContainsKey("server"))
                        Api.Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());
                }
            }
            else
            {
                DisplayAlert("ERROR", "Código no válido", "OK");
            }
            // After every branch the properties are saved and the connection refreshed from the
            // stored "server" value, whether or not the code was accepted.
            Application.Current.SavePropertiesAsync();
            if (Application.Current.Properties.ContainsKey("server"))
                Api.Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());
        }

      
        
    }
}
