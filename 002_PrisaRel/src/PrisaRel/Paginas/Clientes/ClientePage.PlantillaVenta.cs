/*
 * Builds the row template for a list of sales lines on the client page. Each row is a ViewCell
 * wrapping a one-row, five-column Grid: four labels bound by name to the item's VentaProducto,
 * VentaPrecio, VentaCantidad and VentaTotal properties, then an "X" button.
 */
using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    public partial class ClientePage : ContentPage
    {
        private static DataTemplate CreateVentaTemplate()
        {
            // The factory lambda runs each time the list needs a new cell, so every row gets its
            // own Grid and controls instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(10d)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The product column is fixed at 150 and the button column at 50, and the three
                // Star columns split what is left equally; on a 500-wide row minus the 10 margin
                // on each side, 480 - 150 - 50 = 280 gives about 93.3 each.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                // Read once per cell and shared by all four labels so their text sizes match.
                double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = smallSize,
                    TextColor = Color.FromHex("#1F8ACA"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The binding is resolved by name against the row's BindingContext at run time, so
                // a misspelled or renamed property is not caught by the compiler.
                lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");
                Grid.SetRow(lblVentaProducto, 0);
                Grid.SetColumn(lblVentaProducto, 0);
                grid.Children.Add(lblVentaProducto);

                var lblVentaPrecio = new Label
                {
                    TextColor = Color.FromHex("#1F8ACA"),
                    FontSize = smallSize
                };
                lblVentaPrecio.SetBinding(Label.TextProperty, "VentaPrecio");
                Grid.SetRow(lblVentaPrecio, 0);
                Grid.SetColumn(lblVentaPrecio, 1);
                grid.Children.Add(lblVentaPrecio);

                var lblVentaCantidad = new Label
                {
                    FontSize = smallSize,
                    TextColor = Color.FromHex("#003D68")
                };
                lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");
                Grid.SetRow(lblVentaCantidad, 0);
                Grid.SetColumn(lblVentaCantidad, 2);
                grid.Children.Add(lblVentaCantidad);

                var lblVentaTotal = new Label
                {
                    FontSize = smallSize,
                    TextColor = Color.FromHex("#1F8ACA")
                };
                lblVentaTotal.SetBinding(Label.TextProperty, "VentaTotal");
                Grid.SetRow(lblVentaTotal, 0);
                Grid.SetColumn(lblVentaTotal, 3);
                grid.Children.Add(lblVentaTotal);

                var btnQuitar = new Button
                {
                    Text = "X",
                    BackgroundColor = Color.FromHex("#CBD800"),
                    CornerRadius = 18,
                    Padding = new Thickness(0d)
                };
                // Grid.SetRow and Grid.SetColumn place the button in the last, fixed-width column
                // of the single row.
                Grid.SetRow(btnQuitar, 0);
                Grid.SetColumn(btnQuitar, 4);
                grid.Children.Add(btnQuitar);

                return new ViewCell
                {
                    View = grid
                };
            });
        }
    }
}
