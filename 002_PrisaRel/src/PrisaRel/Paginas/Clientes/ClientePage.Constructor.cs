/*
 * Builds the client page from its compiled XAML and defines a factory for list cells that show
 * sales. Each cell from the template is a one-row grid with a fixed product column and two equal
 * columns for price and family, all in small blue text bound to the item's fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Clientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePage : ContentPage
    {


        public ClientePage()
        {
            // This loads the XAML-declared elements, so any code touching them must run after this
            // call.
            InitializeComponent();
        }

        /// <summary>
        /// The lambda runs once per cell, so every cell gets its own grid and labels rather than
        /// sharing views.
        /// </summary>
        private DataTemplate CrearPlantillaVentas()
        {
            return new DataTemplate(() =>
            {
                var colorTexto = Color.FromRgb(31, 138, 202);
                var tamanoPequeno = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The two star columns split what remains equally: if 140 units are left after
                // this column and spacing, each gets 70.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblVentaProducto = new Label
                {
                    StyleId = "lblVentaProducto",
                    FontSize = tamanoPequeno,
                    TextColor = colorTexto,
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The path is a plain string, so a misspelled or absent property leaves the label
                // empty instead of failing.
                lblVentaProducto.SetBinding(Label.TextProperty, "producto");
                Grid.SetRow(lblVentaProducto, 0);
                Grid.SetColumn(lblVentaProducto, 0);
                grid.Children.Add(lblVentaProducto);

                var lblVentaProductoPrecio = new Label
                {
                    StyleId = "lblVentaProductoPrecio",
                    TextColor = colorTexto,
                    FontSize = tamanoPequeno
                };
                lblVentaProductoPrecio.SetBinding(Label.TextProperty, "precio");
                Grid.SetRow(lblVentaProductoPrecio, 0);
                Grid.SetColumn(lblVentaProductoPrecio, 1);
                grid.Children.Add(lblVentaProductoPrecio);

                var lblVentaFamilia = new Label
                {
                    FontSize = tamanoPequeno,
                    TextColor = colorTexto
                };
                lblVentaFamilia.SetBinding(Label.TextProperty, "familia");
                Grid.SetRow(lblVentaFamilia, 0);
                Grid.SetColumn(lblVentaFamilia, 2);
                grid.Children.Add(lblVentaFamilia);

                return new ViewCell { View = grid };
            });
        }
    }
}
