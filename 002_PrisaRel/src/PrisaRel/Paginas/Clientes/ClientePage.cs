/*
 * Builds the row template for a client sales list: a ViewCell whose single Grid row holds two
 * bound labels, two unbound labels and a small round "X" button. ConfigurarPlantillaCliente writes
 * the finished cell into the caller's variable through its ref parameter.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    public partial class ClientePage : ContentPage
    {
        #region Métodos
        /// <summary>
        /// Método para crear el View para la plantilla de nuestro listado de clientes,
        /// éste se puede utilizar generalmente en cualquier listado que se desee.
        /// </summary>
        static void ConfigurarPlantillaCliente(ref ViewCell view)
        {
            // Product text goes in the fixed 150-unit first column, top-aligned, and takes its
            // value from the "VentaProducto" property of each item's binding context.
            Label lblVentaProducto = new Label
            {
                StyleId = "lblVentaProducto",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.FromHex("#1F8ACA"),
                VerticalTextAlignment = TextAlignment.Start
            };
            lblVentaProducto.SetBinding(Label.TextProperty, "VentaProducto");

            // Quantity label for column 2, bound to "VentaCantidad" and drawn in a darker blue
            // than the product text.
            Label lblVentaCantidad = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.FromHex("#003D68")
            };
            lblVentaCantidad.SetBinding(Label.TextProperty, "VentaCantidad");

            // The cell replaces whatever the ref argument held. The three star columns split the
            // width left after the 150 and 50 unit columns evenly: ignoring spacing, a 440-unit
            // row leaves 240, so each star column gets 80.
            view = new ViewCell
            {
                View = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 150 },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = 50 }
                    },
                    Margin = 10,
                    Children =
                    {
                        {
                            lblVentaProducto, 0, 0
                        },

                        {
                            new Label
                            {
                              // Has no binding, so this column-1 label stays empty unless its text
                              // is set elsewhere.
                              TextColor = Color.FromHex("#1F8ACA"),
                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            }, 1, 0
                        },

                        {
                            lblVentaCantidad, 2, 0
                        },

                        {
                            new Label
                            {
                              // Unbound like the column-1 label; it fills the third star column.
                              FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                              TextColor = Color.FromHex("#1F8ACA")
                            }, 3, 0
                        },
                        {
                            new Button
                            {
                              // Zero padding and corner radius 18 keep the "X" centred as a round
                              // button inside the 50-unit last column.
                              Text = "X",BackgroundColor = Color.FromRgba(203, 216, 0, 255),
                              CornerRadius = 18,Padding = new Thickness(0),
                            }, 4, 0
                        }
                    }
                }
            };
        }
        #endregion
    }
}
