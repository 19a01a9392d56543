using TalsaRix.Utilidades;
using Plugin.Fingerprint;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    // Página de pendientes
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendientesPage : ContentPage
    {
        #region Constructores
        public PendientesPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent so this title replaces the Title attribute set in the
            // XAML, which would otherwise overwrite it.
            Title = PENDIENTES_PAGE_TITLE;
        }
        #endregion
    }
}
