/*
 * Builds the row template for the sales lines listed in a return. Each row is a one-row grid with
 * product, price, quantity and total labels and a remove button. The labels take their text
 * through bindings to the row item's properties.
 */
namespace PrisaRel.Paginas.Devolucion
{
    using Plugin.DeviceInfo;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Página que representa la interfaz de usuario para ingresar una devolución.
    /// </summary>
    public partial class DevolucionPage : ContentPage
    {
        /// <summary>
        /// Crea la plantilla de cada renglón de venta incluido en la devolución.
        /// </summary>
        private static DataTemplate CrearPlantillaVenta()
        {
            // The factory lambda runs once for each cell created, so every row gets its own grid
            // and labels; a single shared view could not sit in several cells at once.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Column widths are fixed 150 for the product, three equal star columns, and fixed
                // 50 for the button. For example, a 500-wide row less the 10 margin on each side
                // leaves 480, minus 200 fixed gives about 93.3 for each star column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                // The size is read inside the factory, so every label uses the platform's named
                // small size.
                double tamanoChico = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var lblVentaProducto = new Label
                {
                    FontSize = tamanoChico,
                    TextColor = Color.FromHex("#1F8ACA"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The path resolves against each cell's BindingContext, which is the list item for
                // that row. If the item has no property by this name, the label stays empty.
                lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");
                grid.Children.Add(lblVentaProducto, 0, 0);

                var lblVentaPrecio = new Label
                {
                    TextColor = Color.FromHex("#1F8ACA"),
                    FontSize = tamanoChico
                };
                lblVentaPrecio.SetBinding(Label.TextProperty, "VentaPrecio");
                grid.Children.Add(lblVentaPrecio, 1, 0);

                var lblVentaCantidad = new Label
                {
                    FontSize = tamanoChico,
                    TextColor = Color.FromHex("#003D68")
                };
                lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");
                grid.Children.Add(lblVentaCantidad, 2, 0);

                var lblVentaTotal = new Label
                {
                    FontSize = tamanoChico,
                    TextColor = Color.FromHex("#1F8ACA")
                };
                lblVentaTotal.SetBinding(Label.TextProperty, "VentaTotal");
                grid.Children.Add(lblVentaTotal, 3, 0);

                var btnQuitar = new Button
                {
                    Text = "X",
                    BackgroundColor = Color.FromHex("#CBD800"),
                    CornerRadius = 18,
                    Padding = new Thickness(0)
                };
                grid.Children.Add(btnQuitar, 4, 0);

                // The grid is wrapped in a ViewCell because a list's item template has to produce
                // a cell, not a bare view.
                return new ViewCell { View = grid };
            });
        }
    }
}
