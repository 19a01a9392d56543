/*
 * Builds the row template for a list: a DataTemplate whose factory creates a ViewCell holding a
 * one-row, three-column grid with small blue labels bound to producto, precio and familia. The
 * factory runs each time a cell is made, so every cell gets its own grid and labels.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Devolucion
{
    public partial class DevolucionPage : ContentPage
    {
        /// <summary>
        /// The three labels below share this colour.
        /// </summary>
        private static readonly Color ColorAzul = Color.FromRgb(31, 138, 202);

        private static DataTemplate CrearPlantillaEncabezado()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The first column is fixed at 160 units; the width left over is split equally
                // between the two star columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColorAzul,
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The path resolves against the cell's BindingContext; a missing property leaves
                // the label blank instead of throwing.
                lblVentaProducto.SetBinding(Label.TextProperty, "producto");
                // The two numbers are column and row.
                grid.Children.Add(lblVentaProducto, 0, 0);

                var lblVentaProductoPrecio = new Label
                {
                    StyleId = "lblVentaProductoPrecio",
                    TextColor = ColorAzul,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                lblVentaProductoPrecio.SetBinding(Label.TextProperty, "precio");
                grid.Children.Add(lblVentaProductoPrecio, 1, 0);

                var lblFamilia = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColorAzul
                };
                lblFamilia.SetBinding(Label.TextProperty, "familia");
                grid.Children.Add(lblFamilia, 2, 0);

                // List templates must yield a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = grid };
            });
        }
    }
}
