/*
 * Builds the DataTemplate for one sale per list row. Each row is a one-row grid with the bound
 * product name and quantity, two unbound labels and a small round X button at the end. The factory
 * lambda runs once for each cell it creates, so every row gets its own controls and bindings.
 */
using PrisaRel.Clases;
using PrisaRel.ConsultasApi;
using PrisaRel.Modelos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Devolucion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevolucionPage : ContentPage
    {
        private DataTemplate CrearPlantillaVenta()
        {
            // The lambda builds the controls, not this method. The returned template calls it each
            // time a cell is needed, and that cell's BindingContext supplies the bound values.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The product gets a fixed 150-wide column and the button a fixed 50. The three
                // star columns split what is left evenly: on a 410-wide grid that is
                // (410-150-50)/3 = 70 each, before margin and spacing are taken off.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.FromHex("#1F8ACA"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The binding looks up the property by name. If the row item has no VentaProducto,
                // the label stays empty instead of throwing.
                lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");
                grid.Children.Add(lblVentaProducto, 0, 0);

                var lblSeparadorProducto = new Label
                {
                    TextColor = Color.FromHex("#1F8ACA"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                grid.Children.Add(lblSeparadorProducto, 1, 0);

                var lblVentaCantidad = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.FromHex("#003D68")
                };
                lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");
                grid.Children.Add(lblVentaCantidad, 2, 0);

                var lblSeparadorCantidad = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.FromHex("#1F8ACA")
                };
                grid.Children.Add(lblSeparadorCantidad, 3, 0);

                // Zero padding keeps the X inside the narrow 50-unit column.
                var btnQuitar = new Button
                {
                    Text = "X",
                    BackgroundColor = Color.FromHex("#CBD800"),
                    CornerRadius = 18,
                    Padding = new Thickness(0)
                };
                grid.Children.Add(btnQuitar, 4, 0);

                // The grid is wrapped in a ViewCell because a ListView item template has to
                // produce a Cell.
                return new ViewCell { View = grid };
            });
        }
    }
}
