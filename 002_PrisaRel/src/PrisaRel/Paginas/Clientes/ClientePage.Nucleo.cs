using System;
using System.Collections.Generic;
using PrisaRel.ClienteVentaConsulta;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    /// <summary>
    /// State, constructor and handlers of the sale page; the sales issue writes their logic.
    /// </summary>
    public partial class ClientePage : ContentPage
    {
        int idcliente;
        AccionesTrabajadorModel accion;
        string ticket;
        ClientesModel cliente;
        ClienteVentaConsultaModel ventas;
        List<ItemVenta> items;
        List<ItemProducto> itemsProductos;
        List<ItemCabeceraPredefinido> itemsPredefinidos;
        decimal total;
        bool modificable;

        public ClientePage(int idCliente, AccionesTrabajadorModel accion, string ticket)
        {
            throw new NotImplementedException();
        }

        void inicializar() => throw new NotImplementedException();

        void eliminarTicket() => throw new NotImplementedException();

        void BtnFinger_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void BtnGuiar_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void BtnUbicacion_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void BtnPendiente_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void btnBuscar_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void btnInfo_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void btnPredefinido_Clicked(object sender, EventArgs e) => throw new NotImplementedException();

        void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e) => throw new NotImplementedException();

        void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e) => throw new NotImplementedException();

        void Stepper_ValueChanged(object sender, ValueChangedEventArgs e) => throw new NotImplementedException();

        void StepperSinPrecio_ValueChanged(object sender, ValueChangedEventArgs e) => throw new NotImplementedException();
    }
}
