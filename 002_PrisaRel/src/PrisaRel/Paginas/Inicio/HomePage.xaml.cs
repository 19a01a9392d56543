/*
 * Home screen shown after login. It fills the header with the user's name, work date and
 * warehouse, opens a popup to pick them again when the work date falls outside the allowed window,
 * and shows only the menu buttons the user's permission ids allow. Each time the page appears it
 * checks the session token and, where the device supports it, starts NFC listening through
 * Plugin.NFC. Reading a tag opens InfoNFCPage with the digits found in its first record. In write
 * mode, set by the static NFCEscritura flag and started through the static Publish, a discovered
 * tag gets idNFC written to it and the material is then registered on the server.
 */
using PrisaRel;
using PrisaRel.Api;
using PrisaRel.Paginas.Inicio;
using PrisaRel.Paginas.InformacionNFC;
using PrisaRelAccionesTrabajador;
using PrisaRelMateriales;
using PrisaRelWAPPUsuarioPermiso;
using Plugin.NFC;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Inicio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// The page instance that currently handles NFC events. Publish works through it, so a
        /// HomePage must have been constructed before Publish is called.
        /// </summary>
        public static HomePage homePage;


        public const string ALERT_TITLE = "NFC";
        public const string MIME_TYPE = "application/com.zalbetro.app";

        /// <summary>
        /// Record format stored by Publish when it is given one.
        /// </summary>
        private NFCNdefTypeFormat _type;
        /// <summary>
        /// Passed to PublishMessage; while it stays false, written tags remain writable.
        /// </summary>
        public bool _makeReadOnly;
        /// <summary>
        /// OnAppearing calls SubscribeEvents on every appearance, so this flag keeps each handler
        /// from being attached more than once to the shared CrossNFC.Current.
        /// </summary>
        public bool _eventsAlreadySubscribed = false;

        /// <summary>
        /// Set on iOS during OnAppearing; from then on StartListeningIfNotiOS does nothing.
        /// </summary>
        public bool _isDeviceiOS = false;

        /// <summary>
        /// While true, a write is in progress and the read handler does not open InfoNFCPage.
        /// OnAppearing resets it to false, and so does a successful server registration.
        /// </summary>
        public static bool NFCEscritura = false;

        /// <summary>
        /// Text written as the tag payload in Current_OnTagDiscovered. It must be set, together
        /// with material, before a tag is discovered in publish mode.
        /// </summary>
        public string idNFC;
        public MaterialesModel material;

        public bool NfcIsDisabled => !NfcIsEnabled;

        private bool _nfcIsEnabled;

        /// <summary>
        /// The setter raises both notifications so that bindings on NfcIsDisabled, which is derived
        /// from this value, update as well.
        /// </summary>
        public bool NfcIsEnabled
        {
            get
            {
                return this._nfcIsEnabled;
            }
            set
            {
                this._nfcIsEnabled = value;
                OnPropertyChanged("NfcIsEnabled");
                OnPropertyChanged("NfcIsDisabled");
            }
        }

        private bool _deviceIsListening;
        /// <summary>
        /// Mirrors the plugin's listening state, updated from Current_OnTagListeningStatusChanged.
        /// </summary>
        public bool DeviceIsListening
        {
            get
            {
                return this._deviceIsListening;
            }

            set
            {
                this._deviceIsListening = value;
                OnPropertyChanged("DeviceIsListening");
            }
        }

        public HomePage()
        {
            InitializeComponent();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            // Detaching the previous page first means CrossNFC events go to this page only and are
            // not handled twice.
            homePage?.UnsubscribeEvents(); // the home page this one replaces stops handling tags
            homePage = this;

            // LoginPage.usuario must already be set here; the constructor reads it without a null
            // check.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");

            numVehiculoLabel.Text = LoginPage.usuario.Almacen;


            // Example: with FechaTrabajo at 08:00 and the time now 13:00, the subtraction is
            // against 06:00, so totalTime is 7 hours.
            TimeSpan totalTime = DateTime.Now.Subtract(LoginPage.usuario.FechaTrabajo.AddHours(-2.0)); //por defecto se le resta 2 horas al  tiempo actual para compensar la entreda de fecha. ya que al iniciar estas iniciando el trabajo

            // Two modes. If either day limit is non-zero, the work date must lie between today
            // minus DiasAnterioresVentas and today plus DiasPosterioresVentas. For example, with 1
            // and 0 and today the 10th, the 9th and the 10th pass but the 8th opens the popup.
            // Otherwise the hour limit applies: with HorasComienzoVenta 8 and totalTime 9 hours,
            // the popup opens.
            if (LoginPage.usuario.DiasPosterioresVentas != 0 || LoginPage.usuario.DiasAnterioresVentas != 0)
            {
                if (DateTime.Now.AddDays((-1) * LoginPage.usuario.DiasAnterioresVentas).Date > LoginPage.usuario.FechaTrabajo.Date || DateTime.Now.AddDays(LoginPage.usuario.DiasPosterioresVentas).Date < LoginPage.usuario.FechaTrabajo.Date)
                {
                    this.mostrarInfo();
                }
            } else if (totalTime.TotalHours > LoginPage.usuario.HorasComienzoVenta)
            {
                this.mostrarInfo();
            }
            // Every button is hidden first and mostrarMenu only turns buttons on, so a button
            // without a matching permission stays hidden whatever the XAML says.
            buttonRegistrarVentas.IsVisible = false;
            buttonAccion.IsVisible = false;
            buttonPedidos.IsVisible = false;
            buttonVisitas.IsVisible = false;
            buttonGastos.IsVisible = false;
            buttonPendiente.IsVisible = false;
            buttonRutas.IsVisible = false;
            buttonResumen.IsVisible = false;
            buttonAlmacenes.IsVisible = false;
            buttonMateriales.IsVisible = false;
            this.buttonPredefinidos.IsVisible = false;
            this.mostrarMenu();

        }

        /// <summary>
        /// Maps permission ids 1–10 and 31 to menu buttons. Any other id is ignored, and a repeated
        /// id just sets the same button visible again.
        /// </summary>
        private void mostrarMenu()
        {
            for (int i = 0; i < LoginPage.permisos.Count(); i++)
            {
                if (LoginPage.permisos[i].IdPermiso == 1)
                {
                    buttonRegistrarVentas.IsVisible = true;
                }
                if(LoginPage.permisos[i].IdPermiso == 2)
                {  
                    buttonAccion.IsVisible = true;
                }
                if(LoginPage.permisos[i].IdPermiso == 3)
                {
                    buttonPedidos.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 4)
                {
                    buttonVisitas.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 5)
                {
                    buttonGastos.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 6)
                {
                    buttonPendiente.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 7)
                {
                    buttonRutas.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 8)
                {
                    buttonResumen.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 9)
                {
                    buttonAlmacenes.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 10)
                {
                    buttonMateriales.IsVisible = true;
                }
                if (LoginPage.permisos[i].IdPermiso == 31)
                {
                    this.buttonPredefinidos.IsVisible = true;
                }
            }

        }


        /// <summary>
        /// Runs on every appearance, including when the user comes back from pages pushed from
        /// here, so the token check, the NFCEscritura reset and the NFC setup are repeated each
        /// time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
             NFCEscritura = false;
            // An expired token clears the user and replaces the whole navigation stack with the
            // login page. A valid token is replaced with a refreshed one.
            if(!PrisaRel.Api.TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                App.Current.MainPage = new NavigationPage(new LoginPage());
            } else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
            // On devices without NFC support, no handlers are attached and no listening starts.
            if (CrossNFC.IsSupported)
            {
                if (!CrossNFC.Current.IsAvailable)
                    await ShowAlert("NFC no está disponible");

                NfcIsEnabled = CrossNFC.Current.IsEnabled;
                if (!NfcIsEnabled)
                    await ShowAlert("NFC está desactivado.");

                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    _isDeviceiOS = true;

                SubscribeEvents();
                await StartListeningIfNotiOS();
            }

        }

        /// <summary>
        /// Makes sure listening is on, then stores the given type. StartPublishing receives true
        /// only when no type is passed. Any exception the plugin throws is shown as an alert
        /// instead of being passed back to the caller.
        /// </summary>
        public static async Task Publish(NFCNdefTypeFormat? type = null)
        {
            await homePage.StartListeningIfNotiOS();

            try
            {
                if (type != null)
                    homePage._type = (NFCNdefTypeFormat)type;
                CrossNFC.Current.StartPublishing(type == null);
            }
            catch (Exception ex)
            {
                await homePage.ShowAlert(ex.Message);
            }
        }

        private void SubscribeEvents()
        {
            if (_eventsAlreadySubscribed)
                return;

            _eventsAlreadySubscribed = true;

            CrossNFC.Current.OnMessageReceived += Current_OnMessageReceived;
            CrossNFC.Current.OnMessagePublished += Current_OnMessagePublished;
            CrossNFC.Current.OnTagDiscovered += Current_OnTagDiscovered;
            CrossNFC.Current.OnNfcStatusChanged += Current_OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged += Current_OnTagListeningStatusChanged;
        }

        /// <summary>
        /// Called from the constructor of the next HomePage, so the old instance stops receiving
        /// tag events.
        /// </summary>
        private void UnsubscribeEvents()
        {
            CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
            CrossNFC.Current.OnMessagePublished -= Current_OnMessagePublished;
            CrossNFC.Current.OnTagDiscovered -= Current_OnTagDiscovered;
            CrossNFC.Current.OnNfcStatusChanged -= Current_OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged -= Current_OnTagListeningStatusChanged;
        }

        /// <summary>
        /// Works out the tag's serial as hex bytes joined by ":", which becomes the alert title,
        /// and falls back to "Información" when the serial is blank. Unsupported and empty tags
        /// only produce an alert.
        /// </summary>
        private async void Current_OnMessageReceived(ITagInfo tagInfo)
        {
            if (tagInfo == null)
            {
                await ShowAlert("Tag no encontrado.");
                return;
            }

            var identifier = tagInfo.Identifier;
            var serialNumber = NFCUtils.ByteArrayToHexString(identifier, ":");
            var title = !string.IsNullOrWhiteSpace(serialNumber) ? $"Tag [{serialNumber}]" : "Información";

            if (!tagInfo.IsSupported)
                await ShowAlert("Tag no soportado", title);
            else if (tagInfo.IsEmpty)
                await ShowAlert("Tag vacio", title);
            else
            {

                // Only the first record is read; any further records on the tag are ignored.
                var record = tagInfo.Records[0];



                if (!NFCEscritura)
                {
                    await Navigation.PushAsync(new InfoNFCPage(GetMessage(record)));

                }
                    
                
            }
        }

        /// <summary>
        /// Publishing stops after every published message. In write mode, an empty tag means a
        /// format succeeded. Otherwise the published tag is handled as if it had just been read. In
        /// every case listening then resumes, except on iOS.
        /// </summary>
        private async void Current_OnMessagePublished(ITagInfo tagInfo)
        {
            try
            {
                if (NFCEscritura)
                {
                    CrossNFC.Current.StopPublishing();

                    if (tagInfo.IsEmpty)
                    {
                        await ShowAlert("Tag formateado correctamente");
                    }
                    else
                    {
                        await DisplayAlert("Información", "Material registrado correctamente", "OK");
                    }
                }
                else
                {
                    CrossNFC.Current.StopPublishing();
                    // The call is not awaited because the handler is async void, so listening may
                    // restart before any navigation finishes.
                    Current_OnMessageReceived(tagInfo);
                }

            }

            catch (Exception ex)
            {
                await ShowAlert(ex.Message);
            }
            await StartListeningIfNotiOS();
        }

        /// <summary>
        /// Raised while publishing. It builds a single WellKnown record carrying idNFC with
        /// language "es". When format is true the tag is cleared; otherwise the record is written
        /// and the material is sent to the server.
        /// </summary>
        private async void Current_OnTagDiscovered(ITagInfo tagInfo, bool format)
        {
            if (!CrossNFC.Current.IsWritingTagSupported)
            {
                await ShowAlert("La grabación de tag no esta disponible en este dispositivo.");
                return;
            }

            try
            {
                NFCNdefRecord record = null;

                record = new NFCNdefRecord
                {
                    TypeFormat = NFCNdefTypeFormat.WellKnown,
                    MimeType = MIME_TYPE,
                    Payload = NFCUtils.EncodeToByteArray(idNFC),
                    LanguageCode = "es"
                };

                if (!format && record == null)
                    throw new Exception("Los datos no pueden estar vacios.");

                tagInfo.Records = new[] { record };


                if (format)
                {
                    CrossNFC.Current.ClearMessage(tagInfo);
                }
                else
                {
                    CrossNFC.Current.PublishMessage(tagInfo, _makeReadOnly);
                    // The server registration runs right after the write request, without waiting
                    // for OnMessagePublished to confirm it. It also blocks the calling thread on
                    // the HTTP response.
                    insertaMaterial(material);
                }
            }
            catch (Exception ex)
            {
                await ShowAlert(ex.Message);
            }
        }

        /// <summary>
        /// Handles the response by status code. 404 and 409 show an error, with 409 showing the
        /// server's text. 200 shows success and clears NFCEscritura. Any other code throws into the
        /// catch, which shows a generic error; a 401 also reaches that path after logging out.
        /// </summary>
        private void insertaMaterial(MaterialesModel material)
        {
            try
            {
                HttpResponseMessage response = PeticionMaterial.insertaMaterial(material, LoginPage.usuario.Token);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    App.Current.MainPage = new LoginPage();
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", "Error al registrar el material", "OK");

                }
                else if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = response.Content.ReadAsStringAsync().Result;

                    MaterialesModel materialRegistrado = MaterialesModel.FromJson(result);

                    DisplayAlert("Información", "Material registrado correctamente en el servidor", "OK");
                    NFCEscritura = false;
                    material = null;
                }
                else if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", result, "OK");
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", "Error al registrar el material", "Ok");
            }
        }

        /// <summary>
        /// Keeps NfcIsEnabled in step with the system NFC switch and tells the user about each
        /// change.
        /// </summary>
        private async void Current_OnNfcStatusChanged(bool isEnabled)
        {
            NfcIsEnabled = isEnabled;
            await ShowAlert($"NFC ha sido {(isEnabled ? "activado" : "desactivado")}");
        }

        private void Current_OnTagListeningStatusChanged(bool isListening)
        {
            DeviceIsListening = isListening;
        }

        /// <summary>
        /// Decodes the payload as UTF-8 and returns everything from the first ASCII digit to the
        /// end, which drops any leading non-digit bytes. For example, "xx12A" gives "12A", and a
        /// payload with no digit gives "".
        /// </summary>
        private string GetMessage(NFCNdefRecord record)
        {
            string grabado = Encoding.UTF8.GetString(record.Payload);


            int indiceLetra = -1;
            for(int i = 0; i < grabado.Length; i++)
            {
                if(grabado[i] == '0' || grabado[i] == '1' || grabado[i] == '2' || grabado[i] == '3' || grabado[i] == '4' || grabado[i] == '5' || grabado[i] == '6' || grabado[i] == '7' || grabado[i] == '8' || grabado[i] == '9')
                {
                    indiceLetra = i;
                    break;
                }
            }

            if (indiceLetra == -1)
                return "";

            return grabado.Substring(indiceLetra, grabado.Length - indiceLetra);
        }

        

        /// <summary>
        /// A blank title falls back to ALERT_TITLE; the only button is "Cancelar".
        /// </summary>
        private Task ShowAlert(string message, string title = null)
            => DisplayAlert(string.IsNullOrWhiteSpace(title) ? ALERT_TITLE : title, message, "Cancelar");

        private async Task StartListeningIfNotiOS()
        {
            // iOS detects tags automatically
            if (_isDeviceiOS)
                return;

            await BeginListening();
        }

        /// <summary>
        /// Errors from StartListening are shown as an alert and not rethrown, so callers such as
        /// Publish carry on.
        /// </summary>
        private async Task BeginListening()
        {
            try
            {
                CrossNFC.Current.StartListening();
            }
            catch (Exception ex)
            {
                await ShowAlert(ex.Message);
            }
        }

        /// <summary>
        /// Like BeginListening, this shows errors as an alert instead of throwing.
        /// </summary>
        private async Task StopListening()
        {
            try
            {
                CrossNFC.Current.StopListening();
            }
            catch (Exception ex)
            {
                await ShowAlert(ex.Message);
            }
        }

        /// <summary>
        /// PushAsync is not awaited, so HideLoading runs as soon as the push starts and the loading
        /// indicator only flashes. The navigation handlers below follow the same pattern.
        /// </summary>
        private void ButtonPedidos_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Pedidos.MenuPedidosPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonRutas_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Rutas.MenuRutasPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonVenta_Clicked(object sender, EventArgs e)
        {
            // The sale action is built in code with fixed ids and marked active for the logged-in
            // worker, then passed to the client list page.
            AccionesTrabajadorModel accionVenta = new AccionesTrabajadorModel();
            accionVenta.Id = 3;
            accionVenta.IdAccion = 3;
            accionVenta.IdFlujo = 2;
            accionVenta.Descripcion = "Venta";
            accionVenta.Activo = true;
            accionVenta.ActivoAccionTrabajador = true;
            accionVenta.IdTrabajador = LoginPage.usuario.IdTrabajador;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");

            Navigation.PushAsync(new PrisaRel.Paginas.Clientes.ClientesListViewPage(accionVenta));
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonAccion_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Acciones.AccionesListViewPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonVisitas_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Visitas.MenuVisitasPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Opens the same ConsultaPage as buttonResumen_Clicked.
        /// </summary>
        private void buttonConsultas_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Consulta.ConsultaPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        

        [Obsolete]
        private async void mostrarInfo()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            await PopupNavigation.PushAsync(new PopUpInfoPage(LoginPage.almacenes), true);
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();


        }

        
        private void buttonGastos_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Gastos.MenuGastosPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Public, unlike the button handlers, so it can be called from outside this page; it opens
        /// the configuration page with the same loading pattern.
        /// </summary>
        public void mostrarConfiguracion()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Configuracion.ConfiguracionPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Opens the warehouse query page; the button is shown only with permission id 9.
        /// </summary>
        private void buttonAlmacenes_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Consulta.ConsultaAlmacenesPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonPendientes_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Pendientes.MenuPendientesPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void buttonAlbaranes_Clicked(object sender, EventArgs e)
        {
        }

        private void buttonResumen_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Consulta.ConsultaPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Opens the materials menu; the button is shown only with permission id 10.
        /// </summary>
        private void buttonMateriales_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Materiales.MenuMaterialPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Opens the predefined items menu; the button is shown only with permission id 31.
        /// </summary>
        private void buttonPredefinidos_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Accediendo...");
            Navigation.PushAsync(new PrisaRel.Paginas.Predefinidos.MenuPredefinidosPage());
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }
    }
}
