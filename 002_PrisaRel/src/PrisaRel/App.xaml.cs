/*
 * Sets the app's first page to a login screen through three constructors: a plain one, one that
 * passes a title and message on to the login page, and one for a notification action that first
 * sends a login request with the device id and stored token. OnStart writes the persisted
 * "LogoImpresora" property as "NO" only when it is absent. OnResume goes back to the login page
 * when the static user's token is null.
 */
using PrisaRel.Api;
using PrisaRel.Clases;
using System;
using System.Net;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace PrisaRel
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new LoginPage();
            
        }

        public App(string titulo, string mensaje)
        {
            InitializeComponent();
            MainPage = new LoginPage(titulo, mensaje);
        }

        public App(string action)
        {
            InitializeComponent();
            // These flags turn on Xamarin.Forms' experimental CarouselView and IndicatorView, so
            // they are set before any page is built.
            Device.SetFlags(new[] { "CarouselView_Experimental", "IndicatorView_Experimental" });
            try
            {
                if (!string.IsNullOrEmpty(action))
                {
                    //Entrar
                    var res = PeticionUsuarioInterno.logInPorNotificacion(
                        new AppRegistroNotificaciones()
                        {
                            IdDispositivo = CrossDeviceInfo.Current.Id,
                            TokenAndroid = Application.Current.Properties["token"].ToString()
                        });
                    if(res.StatusCode == HttpStatusCode.OK) 
                    {
                        var response = res.Content.ReadAsStringAsync().Result;
                        MainPage = new LoginPage();
                    }
                    
                }
                throw new Exception();
            }
            catch (Exception)
            {
                // Any exception in the block, such as a missing "token" key in Properties, ends
                // here with a login page wrapped in a NavigationPage.
                MainPage = new NavigationPage(new LoginPage());
            }
        }

        protected override void OnStart()
        {
            if (!Current.Properties.ContainsKey("LogoImpresora"))
            {
                Current.Properties["LogoImpresora"] = "NO";
                // Saving persists the default, so later starts find the key and keep whatever
                // value was stored since.
                Current.SavePropertiesAsync();
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            if (LoginPage.usuario.Token == null)
            { 
                Application.Current.MainPage = new LoginPage();
            }
        }
    }
}
