/*
 * Builds the pending-items page from its XAML markup, then gives it a fixed title.
 */
using Plugin.Fingerprint;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    // Página de pendientes
    public partial class PendientesPage : ContentPage
    {
        const string PENDIENTES_PAGE_TITLE = "Albaranes pendientes";

        #region Constructores
        public PendientesPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so it overrides any title the XAML markup sets.
            Title = PENDIENTES_PAGE_TITLE;
        }
        #endregion
    }
}
