/*
 * Builds a reusable cell template that lays out one sale as a single row of four white, small
 * labels for product, price, quantity and total, each bound by name to a property of the cell's
 * data item. The first column has a fixed width and the other three share what remains.
 */
using System.Net.Http;
using Acr.UserDialogs;
using PrisaRel.Clases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Consulta
{
    public partial class VntasConsultasPage : ContentPage
    {
        private static DataTemplate CrearPlantillaVenta()
        {
            // The lambda runs once for each cell created, so every cell gets its own grid and
            // labels, and the bindings resolve against that cell's BindingContext.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The product column is fixed at 150 units. The three Star columns split the
                // remaining width equally, so on a 450-unit row each gets 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Start
                };
                // Bindings use property names as strings, so a name that the item lacks is not
                // caught at compile time.
                lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");
                Grid.SetRow(lblVentaProducto, 0);
                Grid.SetColumn(lblVentaProducto, 0);
                grid.Children.Add(lblVentaProducto);

                // Unlike the product label, this label and the next two set no
                // VerticalTextAlignment.
                var lblVentaPrecio = new Label
                {
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblVentaPrecio.SetBinding(Label.TextProperty, "VentaPrecio");
                Grid.SetRow(lblVentaPrecio, 0);
                Grid.SetColumn(lblVentaPrecio, 1);
                grid.Children.Add(lblVentaPrecio);

                var lblVentaCantidad = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                };
                lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");
                Grid.SetRow(lblVentaCantidad, 0);
                Grid.SetColumn(lblVentaCantidad, 2);
                grid.Children.Add(lblVentaCantidad);

                var lblVentaTotal = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                };
                lblVentaTotal.SetBinding(Label.TextProperty, "VentaTotal");
                Grid.SetRow(lblVentaTotal, 0);
                Grid.SetColumn(lblVentaTotal, 3);
                grid.Children.Add(lblVentaTotal);

                // The ViewCell wraps the grid so that the template produces a cell rather than a
                // bare view.
                return new ViewCell { View = grid };
            });
        }
    }
}
