/*
 * Builds the row template for a list of transfer items as a single-row grid of five small blue
 * labels. Each label is bound by property name to the item it shows: action, product, warehouse,
 * quantity and available amount, left to right.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Traspasos
{
	public partial class TraspasosTrazabilidadPage : ContentPage
	{
		private DataTemplate CrearPlantillaTraspaso()
		{
			// The factory runs once per created cell, so each row gets its own grid and labels.
			return new DataTemplate(() =>
			{
				Color colorTexto = Color.FromHex("#1F8ACA");
				double tamanoPequeno = Device.GetNamedSize(NamedSize.Small, typeof(Label));

				Grid grid = new Grid { Margin = new Thickness(10d) };
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				// The first two columns are fixed at 60 and 150 units, and the last three split
				// the remaining width equally.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				Label lblVentaAccion = new Label
				{
					StyleId = "lblVentaAccion",
					FontSize = tamanoPequeno,
					TextColor = colorTexto,
					HorizontalTextAlignment = TextAlignment.Center
				};
				// Bindings are string paths resolved against the row's binding context, so a
				// misspelled name leaves the label blank without a compile error.
				lblVentaAccion.SetBinding(Label.TextProperty, "TraspasoAccion");
				grid.Children.Add(lblVentaAccion, 0, 0);

				Label lblVentaProducto = new Label
				{
					StyleId = "lblVentaProducto",
					FontSize = tamanoPequeno,
					TextColor = colorTexto,
					VerticalTextAlignment = TextAlignment.Start
				};
				lblVentaProducto.SetBinding(Label.TextProperty, "TraspasoProducto");
				grid.Children.Add(lblVentaProducto, 1, 0);

				Label lblAlmacen = new Label
				{
					TextColor = colorTexto,
					FontSize = tamanoPequeno
				};
				lblAlmacen.SetBinding(Label.TextProperty, "TraspasoAlmacen");
				grid.Children.Add(lblAlmacen, 2, 0);

				Label lblCantidad = new Label
				{
					FontSize = tamanoPequeno,
					TextColor = colorTexto,
					BackgroundColor = Color.LightGreen
				};
				lblCantidad.SetBinding(Label.TextProperty, "TraspasoCantidad");
				// Grid.Children.Add takes the column first and then the row.
				grid.Children.Add(lblCantidad, 3, 0);

				Label lblDisponible = new Label
				{
					FontSize = tamanoPequeno,
					TextColor = colorTexto,
					BackgroundColor = Color.LightSalmon
				};
				lblDisponible.SetBinding(Label.TextProperty, "TraspasoDisponible");
				grid.Children.Add(lblDisponible, 4, 0);

				// The grid becomes the content of a ViewCell.
				return new ViewCell { View = grid };
			});
		}
	}
}
