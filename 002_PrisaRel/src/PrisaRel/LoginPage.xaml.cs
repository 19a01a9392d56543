/*
 * Implements the login screen. It reads saved settings from Application.Current.Properties (last
 * user name, server address and printer-logo flag), posts the entered credentials as JSON to the
 * login endpoint and copies the response into static fields that other pages read. A login is
 * accepted only when the response holds a user with a token, that user's state is not 2, and its
 * VersionAPP equals the page's version string. On acceptance the device is registered for push
 * notifications, the user name is remembered and MenuPage replaces the main page. Fingerprint
 * login fills both entries from stored credentials and then runs the same button handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using Acr.UserDialogs;
using PrisaRelUsuario;
using PrisaRelWAPPAlmacen;
using PrisaRelWAPPUsuarioPermiso;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using PrisaRel.Api;
using PrisaRel.Clases;
using PrisaRel.Paginas.Configuracion;
using PrisaRel.Paginas.Inicio;

namespace PrisaRel
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class LoginPage : ContentPage
    {

        /// <summary>
        /// These statics are shared across the app, and each login response overwrites all of them.
        /// </summary>
        public static string server = "http://192.168.1.39:49220/api";
        public static string nif;
        public static string razonSocial;
        public static List<WAPPAlmacenModel> almacenes = new List<WAPPAlmacenModel>();
        public static List<WAPPUsuarioPermisoModel> permisos = new List<WAPPUsuarioPermisoModel>();
        /// <summary>
        /// A rejected login sets this back to null. OnAppearing treats a non-null user with a token
        /// as already logged in.
        /// </summary>
        public static UsuarioModel usuario = new UsuarioModel();
        /// <summary>
        /// This value must equal the server's VersionAPP exactly, or login is refused.
        /// </summary>
        private string version = "2.5.3";

        public LoginPage()
        {
            InitializeComponent();
            object user = "";
            versionLabel.Text = version + ".3";


            if (Application.Current.Properties.ContainsKey("lastUser"))
            {
                Application.Current.Properties.TryGetValue("lastUser", out user);
                nombreUsuarioEntry.Text = user.ToString();
            }

            // A missing or empty server setting opens the configuration popup and returns early.
            // The connection URL and the LogoImpresora default are then left unset until a later
            // construction finds a saved server.
            if (!Application.Current.Properties.ContainsKey("server"))
            {
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }
            if (string.IsNullOrEmpty(Application.Current.Properties["server"].ToString()))
            {
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }
            // This sets the base that Conexion.Url.Login is built from, so it must run before any
            // login request.
            Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());

            // The default is written only when the key is absent, so an existing choice is kept.
            if (!Application.Current.Properties.ContainsKey("LogoImpresora"))
            {
                Application.Current.Properties["LogoImpresora"] = "NO";
                Application.Current.SavePropertiesAsync();
            }

        }

        /// <summary>
        /// Does the same setup as the parameterless constructor, except for the version label, and
        /// then shows a popup with the given title and message. Because of the early returns, that
        /// popup appears only when a server is already configured.
        /// </summary>
        public LoginPage(string titulo, string mensaje)
        {
            InitializeComponent();
            object user = "";

            if (Application.Current.Properties.ContainsKey("lastUser"))
            {
                Application.Current.Properties.TryGetValue("lastUser", out user);
                nombreUsuarioEntry.Text = user.ToString();
            }

            if (!Application.Current.Properties.ContainsKey("server"))
            {
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }
            if (string.IsNullOrEmpty(Application.Current.Properties["server"].ToString()))
            {
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }
            Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());

            if (!Application.Current.Properties.ContainsKey("LogoImpresora"))
            {
                Application.Current.Properties["LogoImpresora"] = "NO";
                Application.Current.SavePropertiesAsync();
            }

            PopupNavigation.PushAsync(new PopUpInfoNotificacionesPage(titulo, mensaje));
        }

        private async void LogginButtonClicked(object sender, EventArgs e)
        {


            UserDialogs.Instance.ShowLoading("Autenticando usuario....");

            // The server is checked again because the constructor may have returned before any
            // server was saved.
            if (!Application.Current.Properties.ContainsKey("server"))
            {
                UserDialogs.Instance.HideLoading();
                DisplayAlert("ERROR", "Configure el servidor", "Aceptar");
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }
            if (string.IsNullOrEmpty(Application.Current.Properties["server"].ToString()))
            {
                UserDialogs.Instance.HideLoading();
                DisplayAlert("ERROR", "Configure el servidor", "Aceptar");
                PopupNavigation.PushAsync(new PopUpConfiguracionPage());
                return;
            }


            // Both entries need non-whitespace text. Otherwise the same generic credentials error
            // is shown.
            if (!string.IsNullOrWhiteSpace(nombreUsuarioEntry.Text) && !string.IsNullOrWhiteSpace(claveEntry.Text))
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    string path = Conexion.Url.Login;
                    var body = new StringContent(JsonConvert.SerializeObject(new { UserName = nombreUsuarioEntry.Text, Password = claveEntry.Text }), Encoding.UTF8, "application/json");
                    var response = await httpClient.PostAsync(path, body);

                    // The body is parsed whatever the HTTP status. Any network or parse exception
                    // goes to the catch block and is reported as a wrong user or password.
                    var result = response.Content.ReadAsStringAsync().Result;
                    PrisaRelLoginConsulta.LoginConsulta respuesta = PrisaRelLoginConsulta.LoginConsulta.FromJson(result);

                    // All five statics are assigned before validation. A rejected login clears
                    // only usuario, so the warehouses, permissions, tax id and business name keep
                    // the values from this response.
                    usuario = respuesta.usuario;
                    almacenes = respuesta.almacenes;
                    permisos = respuesta.permisos;
                    nif = respuesta.nif;
                    razonSocial = respuesta.razonSocial;

                    if (usuario == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        DisplayAlert("ERROR", "Usuario o clave incorrecta.", "Aceptar");
                        usuario = null;
                        return;
                    }

                    if (usuario.Token == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        DisplayAlert("ERROR", "Usuario o clave incorrecta.", "Aceptar");
                        usuario = null;
                        return;
                    }

                    // A user whose IdEstado is 2 is rejected with the blocked-user message.
                    if (usuario.IdEstado == 2)
                    {
                        UserDialogs.Instance.HideLoading();
                        DisplayAlert("ERROR", "Usuario bloqueado.", "Aceptar");
                        usuario = null;
                        return;
                    }

                    // The comparison is an exact string match, so server "2.5.4" against local
                    // "2.5.3" is rejected. If the user answers yes, the browser opens and the main
                    // window is closed. Either way, login stops.
                    if (usuario.VersionAPP != version)
                    {
                        UserDialogs.Instance.HideLoading();
                        bool answer = await DisplayAlert("ERROR", "Versión no válida\n¿Desea actualizar a la última versión?.", "Si", "No");
                        if (answer)
                        {
                            Browser.OpenAsync("http://www.vendor.example/app.apk");
                            Process.GetCurrentProcess().CloseMainWindow();
                        }
                        usuario = null;
                        return;
                    }

                    // The information popup does not stop the login, which continues to the menu.
                    if (usuario.MensajeVisible)
                    {
                        UserDialogs.Instance.HideLoading();
                        PopupNavigation.PushAsync(new PopUpInfoNotificacionesPage("Información", usuario.MensajeAPP));
                    }

                    // This call is not awaited, so navigation proceeds while registration runs. It
                    // reads usuario.Id and usuario.Token, so it must come after the checks above.
                    registroNotificaciones();

                    // The saved name is what both constructors prefill next time.
                    Application.Current.Properties["lastUser"] = nombreUsuarioEntry.Text;
                    Application.Current.SavePropertiesAsync();
                    Application.Current.MainPage = new MenuPage();
                }
                catch (Exception ex)
                {
                    DisplayAlert("ERROR", "Usuario o clave incorrecta.", "Aceptar");
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                finally
                {
                    // This runs after every path inside the try block, including the early returns
                    // on rejection.
                    activityIndicator.IsRunning = false;
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                DisplayAlert("ERROR", "Usuario o clave incorrecta.", "Aceptar");
            }
        }


        private async void LoginHuella(object sender, EventArgs e)
        {

            var request = new AuthenticationRequestConfiguration("Inicie sesión", "detectando huella");

            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            if (result.Authenticated)
            {
                // Uses the keys userAssociated (in Properties) and claveAssociated (in
                // SecureStorage). OnAppearing checks these same keys to decide whether the
                // fingerprint button is shown.
                var user = Application.Current.Properties["userAssociated"].ToString();
                var clave = await SecureStorage.GetAsync("claveAssociated");
                nombreUsuarioEntry.Text = user.ToString();
                claveEntry.Text = clave.ToString();
                // Calling the button handler directly means fingerprint login goes through the
                // same server and account checks as a typed login.
                LogginButtonClicked(sender, e);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorMessage, "Ok");
            }
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // If the static user still holds a token from an earlier login, the page jumps
            // straight to the menu.
            if (usuario != null)
            {
                if (usuario.Token != null)
                {
                    Application.Current.MainPage = new MenuPage();
                }
            }


            activityIndicator.IsRunning = false;
            object user = "";
            object clave = "";
            Application.Current.Properties.TryGetValue("userAssociated", out user);
            clave = await SecureStorage.GetAsync("claveAssociated");

            // The fingerprint button is shown only when both the stored user name and the stored
            // password are non-blank.
            btnFinger.IsVisible = (user != null && !string.IsNullOrWhiteSpace(user.ToString()) && clave != null && !string.IsNullOrWhiteSpace(clave.ToString()));
        }


        private async void registroNotificaciones()
        {
            // Gets the platform push token through DependencyService and saves it under "token"
            // before sending it to the server.
            string a = await DependencyService.Get<IRegistroNotificaciones>().getToken();
            Application.Current.Properties["token"] = a;
            string result = PeticionesNotificaciones.registraDispositivo(new AppRegistroNotificaciones
            {
                Id = usuario.Id,
                IdUsuario = usuario.Id,
                IdDispositivo = CrossDeviceInfo.Current.Id,
                TokenAndroid = a,
                Etiquetas = new List<string> { "Todos", "E" + usuario.IdNotificacion.ToString(), "E" + usuario.IdNotificacion.ToString() + "U" + usuario.Id.ToString() }
            }, usuario.Token).Content.ReadAsStringAsync().Result;
        }




        /// <summary>
        /// Opens the server configuration popup on demand, the same popup shown when no server is
        /// saved.
        /// </summary>
        private void LoginConfiguracion(object sender, EventArgs e)
        {

            PopupNavigation.PushAsync(new PopUpConfiguracionPage());
        }




    }
}
