/*
 * A popup where the logged-in user picks a working date and a warehouse and sends them to the
 * server. The constructor limits the date picker using the day windows of the shared static
 * LoginPage.usuario, so that user must already be set before the page is built. OnAppearing fills
 * the picker with warehouse names. Aceptar checks the choice and the date, calls
 * PeticionUsuarioInterno.actualizarDatosTrabajo with the user's token and handles each status
 * code. On success it writes the date, name and id back into LoginPage.usuario and closes; Cerrar
 * closes only if the user's stored date still passes fechavalida.
 */
using PrisaRel.Api;
using PrisaRelUsuarioInternoPachModel;
using PrisaRelWAPPAlmacen;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Inicio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpInfoPage : PopupPage
    {
        /// <summary>
        /// Used only to fill the picker; the chosen name is later matched against
        /// LoginPage.almacenes, not this list.
        /// </summary>
        List<WAPPAlmacenModel> almacenes = new List<WAPPAlmacenModel>();
        public PopUpInfoPage(List<WAPPAlmacenModel> _almacenes)
        {
            InitializeComponent();
            almacenes = _almacenes;

            /*Configuración del datepiker*/
            EntryFecha.Date = DateTime.Now;
            // When DiasPosterioresVentas is 0 the range is yesterday to now. Otherwise, with
            // DiasAnterioresVentas 3 and DiasPosterioresVentas 2, it runs from three days ago to
            // two days ahead. Both bounds keep the current time of day.
            if(LoginPage.usuario.DiasPosterioresVentas == 0)
            {
                EntryFecha.MinimumDate = DateTime.Now.AddDays(-1);
            }
            else
            {
                EntryFecha.MinimumDate = DateTime.Now.AddDays(-1 * LoginPage.usuario.DiasAnterioresVentas);
            }
            EntryFecha.MaximumDate = DateTime.Now.AddDays(LoginPage.usuario.DiasPosterioresVentas);
        }

        #region Eventos ventana emergente
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only entries with IdTipoAmacen 2 are listed. The picker holds names alone, so its
            // index does not match positions in almacenes.
            foreach (var item in almacenes)
            {
                if(item.IdTipoAmacen == 2)
                {
                    PickerAlmacen.Items.Add(item.Nombre);
                }
                
            }
        }

        /// <summary>
        /// These overrides, down to OnBackgroundClicked, only call the base popup behaviour and
        /// change nothing.
        /// </summary>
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
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        #endregion

        /// <summary>
        /// The popup can be dismissed only while the user's current FechaTrabajo is still valid;
        /// otherwise an alert shows and the popup stays open.
        /// </summary>
        private async void CerrarButton_Clicked(object sender, EventArgs e)
        {
            if (fechavalida(LoginPage.usuario.FechaTrabajo))
            {
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                DisplayAlert("ERROR", "Fecha no válida", "OK");
            }
        }

        private void AceptarButton_Clicked(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no warehouse has been chosen.
            if (PickerAlmacen.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Selecciona el almacén", "OK");
                return;
            }
            else
            {
                UsuarioInternoPachModel datos = new UsuarioInternoPachModel();

                datos.fecha = EntryFecha.Date;
                datos.almacen = PickerAlmacen.SelectedItem.ToString();

                // The date is checked before any server call, so an invalid date never reaches the
                // request.
                if (!fechavalida(datos.fecha))
                {
                    DisplayAlert("ERROR", "Fecha no válida", "OK");
                    return;
                }

                try
                {
                    // The call is synchronous. An exception from it, or any status not handled
                    // below, ends in the generic alert in the catch.
                    HttpResponseMessage respuesta = PeticionUsuarioInterno.actualizarDatosTrabajo(datos, LoginPage.usuario.Token);


                    // A 401 clears the shared user and replaces the whole main page with a fresh
                    // login page inside a NavigationPage.
                    if(respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.NotFound)
                    {
                        // The body is read, but only the fixed message is shown.
                        string contenido = respuesta.Content.ReadAsStringAsync().Result;
                        DisplayAlert("ERROR", "No se peuden actualiazr los datos", "OK");
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.OK)
                    {
                        // The server has already stored the date by now. The date was checked
                        // before sending, so this check is expected to pass.
                        if(fechavalida(datos.fecha))
                        {
                            // Updating the shared user makes the new date and warehouse visible to
                            // the rest of the app. The id comes from the first entry in
                            // LoginPage.almacenes whose name equals the chosen one.
                            LoginPage.usuario.FechaTrabajo = datos.fecha;
                            LoginPage.usuario.Almacen = datos.almacen;

                            WAPPAlmacenModel a = LoginPage.almacenes.FirstOrDefault(x => x.Nombre == datos.almacen);

                            LoginPage.usuario.IdAlmacen = a.Id;


                            DisplayAlert("INFORMACIÓN", "Comprueba el almacén antes de realizar la carga", "OK");
                            PopupNavigation.Instance.PopAsync();
                        }
                        else
                        {
                            DisplayAlert("ERROR", "Fecha no válida", "OK");
                        }
                        
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.Conflict)
                    {
                        // On a 409 the server's response text is shown as the message.
                        string contenido = respuesta.Content.ReadAsStringAsync().Result;
                        DisplayAlert("ERROR", contenido, "OK");
                    }
                    else
                        throw new Exception();
                }
                catch (Exception)
                {

                    DisplayAlert("ERROR", "No se peuden actualiazr los datos", "OK");
                }

            }

        }


        /// <summary>
        /// The limit applies only when both day windows are 0; then the date may be at most 30
        /// hours before now. For example, at 10:00 a date of yesterday 05:00 gives 29 h and is
        /// valid, while yesterday 03:00 gives 31 h and is rejected. Future dates give a negative
        /// difference and pass, and any nonzero window returns true.
        /// </summary>
        private bool fechavalida(DateTime fecha)
        {
            TimeSpan diferencia = DateTime.Now.Subtract(fecha);

            if (LoginPage.usuario.DiasPosterioresVentas == 0 && LoginPage.usuario.DiasAnterioresVentas == 0)
            {
                if (diferencia.TotalHours > 30)
                {
                    return false;
                }
                return true;
            }
            return true;
        }
    }
}
