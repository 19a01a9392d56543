/*
 * Builds the transfer page's whole view in code: a blue header with employee, vehicle, date and
 * action labels, a total row, the transfer list, warehouse and product pickers with a quantity
 * entry and stepper, and the lot list. The fields stay null until InitializeComponent assigns
 * them.
 */
using TalsaRix.Clases;
using Plugin.Fingerprint;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Traspasos
{
    public class ClienteSinInternetException : Exception
    {
        public ClienteSinInternetException(String mensaje)
            : base(mensaje)
        {
        }
    }

    public partial class TraspasosTrazabilidadPage : ContentPage
    {
        private Label empleadoLabel;
        private Label numVehiculoLabel;
        private Label fechaTrabajoLabel;
        private Label accionLabel;
        private Label lblTituloCabecera;
        private Label lblTotal;
        private ListView traspasosListView;
        private Picker PickerAlmacenOrigen;
        private Picker PickerAlmacenDestino;
        private Picker PickerProducto;
        private Button btnFinger;
        private Entry entryCantidad;
        private Stepper StepCantidad;
        private ListView productosListView;

        /// <summary>
        /// Both lists get their rows through ItemsSource bindings by name, "items" and
        /// "trazabilidad", so whatever becomes the BindingContext must expose those two properties.
        /// </summary>
        private void InitializeComponent()
        {
            Color azul = Color.FromHex("#1F8ACA");

            Title = "ZalbeTro - Traspasos";

            // Cabecera: logo, empleado y datos del trabajo
            Grid cabeceraGrid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            cabeceraGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cabeceraGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cabeceraGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cabeceraGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Button btnLogo = new Button
            {
                Margin = new Thickness(0, 20, 0, 0),
                CornerRadius = 20,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                ImageSource = "eldarix_icono.png ",
                BorderWidth = 0
            };
            Grid.SetColumn(btnLogo, 0);
            Grid.SetRow(btnLogo, 0);
            cabeceraGrid.Children.Add(btnLogo);

            StackLayout empleadoStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0),
                Spacing = 3
            };
            empleadoLabel = new Label { Text = "Empleado", TextColor = Color.White, FontSize = 14 };
            empleadoStack.Children.Add(empleadoLabel);
            Grid.SetColumn(empleadoStack, 0);
            Grid.SetRow(empleadoStack, 1);
            cabeceraGrid.Children.Add(empleadoStack);

            Grid datosGrid = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.Center };
            datosGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datosGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datosGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datosGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(datosGrid, 0);
            Grid.SetColumn(datosGrid, 1);
            Grid.SetRowSpan(datosGrid, 2);

            Grid tituloGrid = new Grid();
            tituloGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Label tituloLabel = new Label { Text = "Traspasos", TextColor = Color.White, FontSize = 20, Margin = new Thickness(0) };
            Grid.SetColumn(tituloLabel, 0);
            tituloGrid.Children.Add(tituloLabel);
            Grid.SetRow(tituloGrid, 0);
            datosGrid.Children.Add(tituloGrid);

            numVehiculoLabel = new Label { Text = "vehículo", TextColor = Color.Yellow, FontSize = 14, Margin = new Thickness(0) };
            datosGrid.Children.Add(CrearFilaDato("Vehículo", numVehiculoLabel, 1));

            fechaTrabajoLabel = new Label { Text = "fecha", TextColor = Color.Yellow, FontSize = 14 };
            datosGrid.Children.Add(CrearFilaDato("Fecha trabajo:", fechaTrabajoLabel, 2));

            accionLabel = new Label { Text = "accion", TextColor = Color.Yellow, FontSize = 14 };
            datosGrid.Children.Add(CrearFilaDato("Acción:", accionLabel, 3));

            cabeceraGrid.Children.Add(datosGrid);

            Frame cabeceraFrame = new Frame
            {
                Margin = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                BackgroundColor = azul,
                Padding = new Thickness(10, 10, 10, 10),
                Content = cabeceraGrid
            };
            Grid.SetRow(cabeceraFrame, 0);
            Grid.SetColumn(cabeceraFrame, 0);

            Grid fondoCabeceraGrid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = azul,
                Padding = new Thickness(10, 0, 5, 0)
            };
            fondoCabeceraGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fondoCabeceraGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fondoCabeceraGrid.Children.Add(cabeceraFrame);

            // Total de traspasos realizados
            Grid totalGrid = new Grid
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = azul,
                Padding = new Thickness(0, 0, 0, 0)
            };
            totalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            lblTituloCabecera = new Label
            {
                Text = "Traspasos realizados",
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.White
            };
            Grid.SetColumn(lblTituloCabecera, 0);
            Grid.SetRow(lblTituloCabecera, 0);
            totalGrid.Children.Add(lblTituloCabecera);

            lblTotal = new Label
            {
                Text = "",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(lblTotal, 1);
            Grid.SetRow(lblTotal, 0);
            totalGrid.Children.Add(lblTotal);

            // Lista de traspasos
            traspasosListView = new ListView();
            traspasosListView.SetBinding(ListView.ItemsSourceProperty, "items");
            traspasosListView.ItemTapped += TraspasosListView_ItemTapped;
            traspasosListView.SeparatorColor = azul;
            traspasosListView.BackgroundColor = Color.White;
            traspasosListView.ItemTemplate = CrearPlantillaTraspaso();

            // Selección de almacenes, producto y cantidad
            StackLayout productoStack = new StackLayout { Background = new SolidColorBrush(Color.White) };

            PickerAlmacenOrigen = new Picker { Title = "Almacén orígen", TitleColor = azul };
            productoStack.Children.Add(PickerAlmacenOrigen);

            PickerAlmacenDestino = new Picker { Title = "Almacén destino", TitleColor = azul };
            productoStack.Children.Add(PickerAlmacenDestino);

            Grid productoGrid = new Grid { Margin = new Thickness(10) };
            productoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            productoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            productoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            PickerProducto = new Picker { Title = "Producto", TitleColor = azul };
            Grid.SetRow(PickerProducto, 0);
            Grid.SetColumn(PickerProducto, 0);
            productoGrid.Children.Add(PickerProducto);

            btnFinger = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azul,
                ImageSource = "Lupa.png"
            };
            btnFinger.Clicked += BtnFinger_Clicked;
            btnFinger.BorderWidth = 2;
            Grid.SetRow(btnFinger, 0);
            Grid.SetColumn(btnFinger, 1);
            productoGrid.Children.Add(btnFinger);

            productoStack.Children.Add(productoGrid);

            Grid cantidadGrid = new Grid
            {
                Margin = new Thickness(10),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            cantidadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cantidadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            cantidadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(190) });
            cantidadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cantidadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Label cantidadLabel = new Label
            {
                Text = "Cantidad",
                TextColor = azul,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(cantidadLabel, 0);
            Grid.SetColumn(cantidadLabel, 0);
            cantidadGrid.Children.Add(cantidadLabel);

            entryCantidad = new Entry
            {
                Text = "1",
                TextColor = azul,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(entryCantidad, 0);
            Grid.SetColumn(entryCantidad, 1);
            cantidadGrid.Children.Add(entryCantidad);

            StepCantidad = new Stepper
            {
                Increment = 1,
                HorizontalOptions = LayoutOptions.Center
            };
            StepCantidad.ValueChanged += Stepper_ValueChanged;
            Grid.SetRow(StepCantidad, 0);
            Grid.SetColumn(StepCantidad, 2);
            cantidadGrid.Children.Add(StepCantidad);

            productoStack.Children.Add(cantidadGrid);

            // Lista de trazabilidad del producto
            productosListView = new ListView
            {
                BackgroundColor = azul,
                SeparatorColor = Color.White
            };
            productosListView.SetBinding(ListView.ItemsSourceProperty, "trazabilidad");
            productosListView.ItemTapped += ProductosListView_ItemTapped;
            productosListView.ItemTemplate = new DataTemplate(CrearCeldaTrazabilidad);

            StackLayout contenido = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                BackgroundColor = azul
            };
            contenido.Children.Add(fondoCabeceraGrid);
            contenido.Children.Add(totalGrid);
            contenido.Children.Add(traspasosListView);
            contenido.Children.Add(productoStack);
            contenido.Children.Add(productosListView);

            Content = contenido;
        }

        /// <summary>
        /// Builds one row of the data grid with the caption in column 0 and the given label in
        /// column 1. fila sets the row inside the parent grid.
        /// </summary>
        private Grid CrearFilaDato(String texto, Label valor, int fila)
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Row placement only takes effect once this grid joins datosGrid, whose four Auto rows
            // put the title in row 0 and fila values 1 to 3 below it.
            Grid.SetRow(grid, fila);

            Label etiqueta = new Label { Text = texto, TextColor = Color.White, FontSize = 14 };
            Grid.SetColumn(etiqueta, 0);
            grid.Children.Add(etiqueta);

            Grid.SetColumn(valor, 1);
            grid.Children.Add(valor);

            return grid;
        }
    }
}
