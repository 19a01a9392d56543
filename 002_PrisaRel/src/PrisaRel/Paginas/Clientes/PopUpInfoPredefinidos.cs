using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Clientes
{
    /// <summary>
    /// Lets the user choose one of the client's predefined orders: TaskCompletionSource gets the chosen Id, or 0
    /// when the popup closes without a choice.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpInfoPredefinidos : PopupPage
    {
        public TaskCompletionSource<int> TaskCompletionSource { get; set; }

        public PopUpInfoPredefinidos(List<ItemCabeceraPredefinido> items)
        {
            InitializeComponent();
            TaskCompletionSource = new TaskCompletionSource<int>();
            PredefinidosListView.ItemsSource = items;
        }

        private async void PredefinidosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            TaskCompletionSource.TrySetResult(((ItemCabeceraPredefinido)e.Item).Id);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void CancelarButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>Closed without a choice (Cancelar, the back key): 0.</summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            TaskCompletionSource.TrySetResult(0);
        }
    }
}
