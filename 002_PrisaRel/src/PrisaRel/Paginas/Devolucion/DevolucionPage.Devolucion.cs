using System;
using PrisaRelAccionesTrabajador;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Devolucion
{
    /// <summary>
    /// Constructor and handlers of the return page wired by InitializeComponent; the returns issue
    /// writes their logic.
    /// </summary>
    public partial class DevolucionPage : ContentPage
    {
        public DevolucionPage(int idCliente, AccionesTrabajadorModel accion, string ticket)
        {
            throw new NotImplementedException();
        }

        public void btnMasivo_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        public void BtnFinger_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        public void BtnGuiar_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e) => throw new NotImplementedException();

        void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e) => throw new NotImplementedException();

        void StepperSinPrecio_ValueChanged(object sender, ValueChangedEventArgs e) => throw new NotImplementedException();

        void Stepper_ValueChanged(object sender, ValueChangedEventArgs e) => throw new NotImplementedException();
    }
}
