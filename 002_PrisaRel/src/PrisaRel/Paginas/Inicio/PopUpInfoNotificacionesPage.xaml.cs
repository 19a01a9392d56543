using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Inicio
{
    /// <summary>
    /// Shows a message for the user (from a push notification or from the login) until it is accepted.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpInfoNotificacionesPage : PopupPage
    {
        public PopUpInfoNotificacionesPage(string titulo, string mensaje)
        {
            InitializeComponent();
            tituloLabel.Text = titulo;
            mensajeLabel.Text = mensaje;
        }

        private async void AceptarButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
