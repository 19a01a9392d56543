/*
 * Shows a product list and hands the result back through a task the caller awaits. The constructor
 * stores the list, creates the task source and binds the page to itself, and each button completes
 * the task and then pops the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrisaRel.Paginas.Clientes;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalsaRix.Paginas.Clientes{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProductosMasivosPage : ContentPage
    {
        public TaskCompletionSource<List<ItemProductoMasivo>> TaskCompletionSource { get; set; }

        public List<ItemProductoMasivo> ProductosSeleccionados { get; set; }

        public ProductosMasivosPage(List<ItemProductoMasivo> productos)
		{
			InitializeComponent();

            // Keeps the caller's list reference, not a copy, so changes to its items reach the
            // caller whichever button is pressed.
            ProductosSeleccionados = productos;

            TaskCompletionSource = new TaskCompletionSource<List<ItemProductoMasivo>>();

            BindingContext = this;
        }

        private async void AceptarButton_Clicked(object sender, EventArgs e)
        {
            // Aceptar completes the task with the list instance (Cancelar with null) before popping the page.
            TaskCompletionSource.SetResult(ProductosSeleccionados);

            ProductosSeleccionados.FindAll(p => p.cantidad > 0);

            await Navigation.PopAsync();
        }

        private async void CancelarButton_Clicked(object sender, EventArgs e)
        {
            // SetResult throws if the same source is completed a second time, so each page
            // instance can complete its task only once.
            TaskCompletionSource.SetResult(null);

            ProductosSeleccionados.FindAll(p => p.cantidad > 0);

            await Navigation.PopAsync();
        }
    }
}
