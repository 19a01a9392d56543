/*
 * Builds a row template for a list of sales, one cell per item, laying out product, price,
 * quantity and total as four white, small-font labels across a single grid row. Each label binds
 * to a property of the item, and the product label is also registered by name in a name scope on
 * the cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    public partial class PendientesPage : ContentPage
    {
        private DataTemplate CreateSaleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The product column is fixed at 150 units, and the three Star columns split the
                // remaining width equally, a third each.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Queried once per cell and reused by all four labels.
                double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = smallSize,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The binding paths resolve against the cell's BindingContext, which is the item
                // the row displays.
                lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");
                grid.Children.Add(lblVentaProducto, 0, 0);

                var lblVentaPrecio = new Label
                {
                    TextColor = Color.White,
                    FontSize = smallSize
                };
                lblVentaPrecio.SetBinding(Label.TextProperty, "VentaPrecio");
                grid.Children.Add(lblVentaPrecio, 1, 0);

                var lblVentaCantidad = new Label
                {
                    FontSize = smallSize,
                    TextColor = Color.White
                };
                lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");
                grid.Children.Add(lblVentaCantidad, 2, 0);

                var lblVentaTotal = new Label
                {
                    FontSize = smallSize,
                    TextColor = Color.White
                };
                lblVentaTotal.SetBinding(Label.TextProperty, "VentaTotal");
                grid.Children.Add(lblVentaTotal, 3, 0);

                // Every call of the factory builds a new grid and labels, so no view is shared
                // between rows.
                var cell = new ViewCell { View = grid };
                var nameScope = new NameScope();
                // With its own name scope per cell, a lookup for "lblVentaProducto" finds this
                // row's label rather than another row's.
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("lblVentaProducto", lblVentaProducto);
                return cell;
            });
        }
    }
}
