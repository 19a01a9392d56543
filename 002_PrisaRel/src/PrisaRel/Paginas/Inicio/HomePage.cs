/*
 * Builds the home page's whole view tree in code, with no markup. The top is a blue header that
 * holds a logo button and three rows of data: the title, the vehicle and the work date. Below it
 * sits a scrollable list of eleven menu buttons. Each button comes from the local function
 * CrearBotonMenu, which wires a tap handler into it. The employee, vehicle and date labels and
 * every menu button are kept in fields of the partial class, so other code can change their text
 * or reach them after this method has run.
 */
using System;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Inicio
{
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Builds the views and sets Content as its last step. The label and button fields assigned
		/// in this method stay null until it runs.
		/// </summary>
		private void InitializeComponent ()
		{
			// One blue is shared by the header background, the borders and the menu text, so
			// changing it here recolours the whole page.
			Color azul = Color.FromRgb (31, 138, 202);

			// Captures azul from the enclosing method. It returns a rounded Frame that holds a
			// two-column grid: the icon in a fixed 70-unit column and the bordered text in a star
			// column that takes the rest of the width. A tap gesture stands in for a click because
			// Frame has no Clicked event.
			Frame CrearBotonMenu (string imagen, string texto, EventHandler alTocar)
			{
				var icono = new Image {
					Margin = new Thickness (5),
					HeightRequest = 10,
					WidthRequest = 10,
					Source = imagen
				};
				// The column is an attached property, so it can be set before the icon is added to
				// the grid below.
				Grid.SetColumn (icono, 0);

				var etiqueta = new Label {
					Text = texto,
					TextColor = azul,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = 18
				};

				var marcoTexto = new Frame {
					CornerRadius = 0,
					BackgroundColor = Color.White,
					BorderColor = azul,
					Opacity = 1,
					Padding = new Thickness (30, 10, 10, 10),
					HasShadow = false,
					Content = etiqueta
				};
				Grid.SetColumn (marcoTexto, 1);

				var contenido = new Grid {
					Margin = new Thickness (0),
					ColumnSpacing = 0
				};
				contenido.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (70) });
				contenido.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				contenido.Children.Add (icono);
				contenido.Children.Add (marcoTexto);

				var toque = new TapGestureRecognizer ();
				// Each button gets its own recognizer, and the handler receives the recognizer's
				// sender and EventArgs.
				toque.Tapped += alTocar;

				var boton = new Frame {
					HeightRequest = 50,
					CornerRadius = 10,
					Padding = new Thickness (0),
					HasShadow = true,
					BorderColor = azul,
					BackgroundColor = Color.White,
					Content = contenido
				};
				// The recognizer is attached to the outer frame, so a tap on the icon, the text or
				// the padding fires the same handler.
				boton.GestureRecognizers.Add (toque);
				return boton;
			}

			Title = "ZalbeTro - Menú principal.";

			// Cabecera
			var logoButton = new Button {
				Margin = new Thickness (0, 20, 0, 0),
				CornerRadius = 20,
				HeightRequest = 50,
				WidthRequest = 50,
				BackgroundColor = Color.White,
				BorderColor = Color.White,
				ImageSource = "eldarix_icono.png ",
				BorderWidth = 0
			};
			// In cabeceraGrid the logo takes row 0 and the employee label row 1 of column 0, while
			// datosGrid fills column 1.
			Grid.SetColumn (logoButton, 0);
			Grid.SetRow (logoButton, 0);

			// Holds placeholder text until other code replaces it. numVehiculoLabel and
			// fechaTrabajoLabel, the yellow value labels, work the same way.
			empleadoLabel = new Label {
				Text = "Empleado",
				TextColor = Color.White,
				FontSize = 14
			};

			var datosEmpleado = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness (0, 2, 0, 0),
				Spacing = 3
			};
			datosEmpleado.Children.Add (empleadoLabel);
			Grid.SetColumn (datosEmpleado, 0);
			Grid.SetRow (datosEmpleado, 1);

			var tituloLabel = new Label {
				Text = "Página principal",
				TextColor = Color.White,
				FontSize = 20,
				Margin = new Thickness (0)
			};
			Grid.SetColumn (tituloLabel, 0);

			var tituloGrid = new Grid ();
			tituloGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			tituloGrid.Children.Add (tituloLabel);
			// Within datosGrid, row 0 is the title, row 1 the vehicle and row 2 the date.
			Grid.SetRow (tituloGrid, 0);

			var vehiculoLabel = new Label {
				Text = "Vehículo",
				TextColor = Color.White,
				FontSize = 14,
				Margin = new Thickness (0)
			};
			Grid.SetColumn (vehiculoLabel, 0);

			numVehiculoLabel = new Label {
				Text = "vehículo",
				TextColor = Color.Yellow,
				FontSize = 14,
				Margin = new Thickness (0)
			};
			Grid.SetColumn (numVehiculoLabel, 1);

			var vehiculoGrid = new Grid ();
			vehiculoGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			// Both columns are Auto, so the caption and the value sit side by side, each only as
			// wide as its text.
			vehiculoGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			vehiculoGrid.Children.Add (vehiculoLabel);
			vehiculoGrid.Children.Add (numVehiculoLabel);
			Grid.SetRow (vehiculoGrid, 1);

			var fechaLabel = new Label {
				Text = "Fecha trabajo:",
				TextColor = Color.White,
				FontSize = 14
			};
			Grid.SetColumn (fechaLabel, 0);

			fechaTrabajoLabel = new Label {
				Text = "fecha",
				TextColor = Color.Yellow,
				FontSize = 14
			};
			Grid.SetColumn (fechaTrabajoLabel, 1);

			var fechaGrid = new Grid ();
			fechaGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			fechaGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			fechaGrid.Children.Add (fechaLabel);
			fechaGrid.Children.Add (fechaTrabajoLabel);
			Grid.SetRow (fechaGrid, 2);

			var datosGrid = new Grid {
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.Center
			};
			datosGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			datosGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			datosGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			datosGrid.Children.Add (tituloGrid);
			datosGrid.Children.Add (vehiculoGrid);
			datosGrid.Children.Add (fechaGrid);
			Grid.SetRow (datosGrid, 0);
			Grid.SetColumn (datosGrid, 1);
			// Spans both of cabeceraGrid's rows, so the three data rows sit beside the logo and
			// the employee label together.
			Grid.SetRowSpan (datosGrid, 2);

			var cabeceraGrid = new Grid {
				Margin = new Thickness (0),
				RowSpacing = 0,
				ColumnSpacing = 20,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill
			};
			cabeceraGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			// The logo column sizes to the 50-unit button, and the star column gives the data all
			// the width that remains after the 20-unit spacing.
			cabeceraGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			cabeceraGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			cabeceraGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			cabeceraGrid.Children.Add (logoButton);
			cabeceraGrid.Children.Add (datosEmpleado);
			cabeceraGrid.Children.Add (datosGrid);

			var cabeceraFrame = new Frame {
				BackgroundColor = azul,
				Margin = new Thickness (0),
				CornerRadius = 10,
				HasShadow = false,
				Padding = new Thickness (10, 10, 10, 10),
				Content = cabeceraGrid
			};
			Grid.SetRow (cabeceraFrame, 0);
			Grid.SetColumn (cabeceraFrame, 0);

			// The outer grid shares the frame's blue, so the frame's rounded corners blend into
			// the background. It leaves 10 units of padding on the left and the bottom only.
			var cabecera = new Grid {
				Margin = new Thickness (0),
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				RowSpacing = 0,
				BackgroundColor = azul,
				Padding = new Thickness (10, 0, 0, 10)
			};
			cabecera.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			cabecera.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			cabecera.Children.Add (cabeceraFrame);

			// Menú
			buttonRegistrarVentas = CrearBotonMenu ("registrar1.png", "Registrar venta", buttonVenta_Clicked);
			buttonAccion = CrearBotonMenu ("acciones.png", "Acciones", buttonAccion_Clicked);
			buttonPedidos = CrearBotonMenu ("pedidos.png", "Pedidos", ButtonPedidos_Clicked);
			buttonVisitas = CrearBotonMenu ("visitas.png", "Visitas", buttonVisitas_Clicked);
			buttonGastos = CrearBotonMenu ("gastos.png", "Gastos", buttonGastos_Clicked);
			buttonPendiente = CrearBotonMenu ("pendientes.png", "Pendientes", buttonPendientes_Clicked);
			buttonRutas = CrearBotonMenu ("ruta.png", "Rutas", buttonRutas_Clicked);
			buttonResumen = CrearBotonMenu ("resumen.png", "Resumen diario", buttonResumen_Clicked);
			buttonAlmacenes = CrearBotonMenu ("almacenes.png", "Almacenes", buttonAlmacenes_Clicked);
			buttonMateriales = CrearBotonMenu ("materiales1.png", "Materiales", buttonMateriales_Clicked);
			buttonPredefinidos = CrearBotonMenu ("materiales1.png", "Organizar predefinidos", buttonPredefinidos_Clicked);

			// The order of Children.Add below, not the order of creation, sets the order of the
			// buttons on screen.
			var menu = new StackLayout {
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness (10, 0, 5, 0)
			};
			menu.Children.Add (buttonRegistrarVentas);
			menu.Children.Add (buttonAccion);
			menu.Children.Add (buttonPedidos);
			menu.Children.Add (buttonVisitas);
			menu.Children.Add (buttonGastos);
			menu.Children.Add (buttonPendiente);
			menu.Children.Add (buttonRutas);
			menu.Children.Add (buttonResumen);
			menu.Children.Add (buttonAlmacenes);
			menu.Children.Add (buttonMateriales);
			menu.Children.Add (buttonPredefinidos);

			// FillAndExpand lets the scroll view take all the height below the header, so the
			// header stays fixed while the list scrolls when the buttons don't fit.
			var scroll = new ScrollView {
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = menu
			};

			var principal = new StackLayout {
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Spacing = 0,
				BackgroundColor = azul
			};
			// With Spacing 0 the list starts right under the header, with no gap.
			principal.Children.Add (cabecera);
			principal.Children.Add (scroll);

			Content = principal;
		}
	}
}
