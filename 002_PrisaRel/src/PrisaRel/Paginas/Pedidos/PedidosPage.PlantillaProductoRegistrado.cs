/*
 * Adds to the partial PedidosPage class a decimal line-total helper and a static factory for a
 * ListView cell that shows a recorded product's quantity inside a blue circle beside its name. It
 * also declares three plain data classes for products, employees and recorded products. The cell
 * reads its text only through bindings, so whatever object becomes a cell's BindingContext
 * supplies the quantity and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pedidos
{
    public partial class PedidosPage : ContentPage
    {
        /// <summary>
        /// Line total in decimal, for example 3 * 2.50 gives 7.50.
        /// </summary>
        private decimal total(int cantidad, decimal precio)
        {
            // cantidad is converted to decimal before multiplying, so the product is exact decimal
            // arithmetic with no binary rounding; a result beyond decimal's range throws
            // OverflowException.
            return cantidad * precio;
        }

        #region Plantilla productos registrados
        /// <summary>
        /// Cell template for recorded products. The bound names "cantidad" and "nombre" match the
        /// properties of ItemProductoRegistro.
        /// </summary>
        private static DataTemplate CrearPlantillaProductoRegistrado()
        {
            // The factory lambda runs once for each cell the list creates, so each row gets its
            // own Grid, Frame and labels and nothing is shared between rows.
            return new DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White,
                    VerticalOptions = LayoutOptions.Fill
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Column 0 is Auto and sizes to the circle, 36 wide plus margins of 20 and 5, so
                // about 61; the star column 1 gives the name all remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // CornerRadius 18 is half of the 36 width and height, which rounds the Frame into
                // a circle; Padding 0 keeps its inner area the full 36.
                Frame circulo = new Frame()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.FromHex("#1F8ACA"),
                    Margin = new Thickness(20, 5, 5, 5),
                    HeightRequest = 36,
                    WidthRequest = 36,
                    CornerRadius = 18,
                    HasShadow = false,
                    Padding = new Thickness(0)
                };
                Grid.SetRow(circulo, 0);
                Grid.SetRowSpan(circulo, 2);
                Grid.SetColumn(circulo, 0);
                grid.Children.Add(circulo);

                Label labelTipoExpediente = new Label()
                {
                    StyleId = "labelTipoExpediente",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(21, 10, 5, 5),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                };
                // The quantity sits over the blue circle in column 0. Its left margin of 21 keeps
                // the text inside the circle, which has a left margin of 20.
                labelTipoExpediente.SetBinding(Label.TextProperty, "cantidad");
                Grid.SetRow(labelTipoExpediente, 0);
                Grid.SetRowSpan(labelTipoExpediente, 2);
                Grid.SetColumn(labelTipoExpediente, 0);
                grid.Children.Add(labelTipoExpediente);

                Label labelNombre = new Label()
                {
                    TextColor = Color.FromHex("#1F8ACA"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                // The name goes in column 1, and its left margin of 10 keeps it apart from the
                // circle.
                labelNombre.SetBinding(Label.TextProperty, "nombre");
                Grid.SetRow(labelNombre, 0);
                Grid.SetRowSpan(labelNombre, 2);
                Grid.SetColumn(labelNombre, 1);
                grid.Children.Add(labelNombre);

                // ListView item templates must return a Cell, so the grid is wrapped in a
                // ViewCell.
                return new ViewCell() { View = grid };
            });
        }
        #endregion
    }

    /// <summary>
    /// Product row with a decimal precio, the same type total takes, so a price can go to it
    /// without conversion.
    /// </summary>
    public class ItemProducto
    {
        public int index { get; set; }
        public int Id { get; set; }
        public string producto { get; set; }
        public decimal precio { get; set; }
        public string familia { get; set; }
    }

    /// <summary>
    /// Employee row that holds two separate ints, Id and IdTrabajador.
    /// </summary>
    public class ItemEmpleado
    {
        public int index { get; set; }
        public int Id { get; set; }
        public int IdTrabajador { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
    }

    /// <summary>
    /// Recorded product; cantidad is an int, and the binding turns it into the circle's text.
    /// </summary>
    public class ItemProductoRegistro
    {
        public int idProducto { get; set; }
        public string nombre { get; set; }
        public int cantidad { get; set; }
    }
}
