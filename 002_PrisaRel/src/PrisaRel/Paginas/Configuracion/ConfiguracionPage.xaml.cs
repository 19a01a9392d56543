/*
 * Lets the logged-in user link their account to the device fingerprint and switch the printer logo
 * on or off, and opens the date popup, the Bluetooth page or returns to the previous page. Both
 * settings live in Application.Current.Properties ("userAssociated", "LogoImpresora") and the
 * stored password in SecureStorage ("claveAssociated"). OnAppearing sets the button labels from
 * the stored values, and updateScree re-reads the association to decide whether the fingerprint
 * button links or unlinks the account.
 */
using PrisaRelUsuario;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Configuracion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionPage : ContentPage
    {

        /// <summary>
        /// Taken from LoginPage.usuario when the page is built; its NombreAcceso is compared with
        /// the stored associated user.
        /// </summary>
        private readonly UsuarioModel _usuario;
      
        /// <summary>
        /// True when the stored associated user equals the current user; ToogleHuella uses it to
        /// choose between clearing and creating the association.
        /// </summary>
        private bool enabled;
        private string user;
        private string clave;
        public ConfiguracionPage()
        {
            InitializeComponent();
            _usuario = LoginPage.usuario;
        }

        protected override async void OnAppearing()
        {

            var avalaible = await CrossFingerprint.Current.IsAvailableAsync();
            // A missing key is treated like "NO", so the label offers to turn the logo on.
            if (!Application.Current.Properties.ContainsKey("LogoImpresora"))
            {

                btnConfAlbaran.Text = "Usar Logo Imp.";

            }
            else
            {
                if (object.Equals(Application.Current.Properties["LogoImpresora"], "SI"))
                {
                    btnConfAlbaran.Text = "No usar Logo Imp.";
                }
                else
                {
                    btnConfAlbaran.Text = "Usar Logo Imp.";
                }
            }
            // Without fingerprint support the button is disabled and updateScree is skipped, so
            // enabled stays false.
            if (avalaible)
            {
                updateScree();
            }
            else
            {
                btnHuella.IsEnabled = false;
            }
        }
        void updateScree()
        {
            ObtenerUsuarioAsociado();
            // If the stored name is "" and NombreAcceso is not empty, the names differ, giving
            // "Activar" and enabled false.
            if (_usuario.NombreAcceso == user)
            {
                btnHuella.Text = "Desactivar";
                enabled = true;
            }
            else
            {
                btnHuella.Text = "Activar";
                enabled = false;
            }
        }
        private void ObtenerUsuarioAsociado()
        {
            // With no stored key, user becomes "" and clave keeps whatever value it had before.
            if (!Application.Current.Properties.ContainsKey("userAssociated"))
            {
                user = "";
                return;
            }
            user = Application.Current.Properties["userAssociated"].ToString();
            clave = SecureStorage.GetAsync("claveAssociated").Result;
        }
        private async void ToogleHuella(object sender, EventArgs e)
        {

            if (this.enabled)
            {
                // The association is cleared by writing empty strings rather than removing keys,
                // so the next read gives user "" and the label "Activar".
                Application.Current.Properties["userAssociated"] = "";
                await SecureStorage.SetAsync("claveAssociated", "");
                this.enabled = false;
                updateScree();
            }
            else
            {

                AuthenticationRequestConfiguration conf = new AuthenticationRequestConfiguration("Inicie sesión", "detectando huella");

                // Name and password are stored only after a successful fingerprint check; on
                // failure the plugin's message is shown and nothing changes.
                var result = await CrossFingerprint.Current.AuthenticateAsync(conf);
                if (result.Authenticated == true)
                {

                    Application.Current.Properties["userAssociated"] = _usuario.NombreAcceso;
                    await SecureStorage.SetAsync("claveAssociated", _usuario.Clave);
                    this.enabled = true;
                    updateScree();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("ERROR", result.ErrorMessage, "Ok");
                }


            }

            // Runs after either branch, persisting the cleared or new association.
            await Application.Current.SavePropertiesAsync();
        }

        private void BtnVolver_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();

        }

        [Obsolete]
        private void btnDia_clicked(object sender, EventArgs e)
        {
            PopupNavigation.PushAsync(new Inicio.PopUpInfoPage(LoginPage.almacenes), true);
        }

        private void btnImpresora_clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Bluetooth());
        }

        private void btnConfAlbaran_clicked(object sender, EventArgs e)
        {
            // On the first click the key is created as "NO", so the check below flips it to "SI",
            // turning the logo on as the initial label offered.
            if (!Application.Current.Properties.ContainsKey("LogoImpresora"))
            {

                Application.Current.Properties["LogoImpresora"] = "NO";
                Application.Current.SavePropertiesAsync();
            }
            if (object.Equals(Application.Current.Properties["LogoImpresora"], "SI"))
            {
                Application.Current.Properties["LogoImpresora"] = "NO";
                btnConfAlbaran.Text = "Usar Logo Imp.";
            }
            else
            {
                Application.Current.Properties["LogoImpresora"] = "SI";
                btnConfAlbaran.Text = "No usar Logo Imp.";
            }

            // Re-reads the fingerprint association and resets enabled and the fingerprint button
            // label, even though only the logo setting changed here.
            updateScree();
            Application.Current.SavePropertiesAsync();


        }
    }
}
