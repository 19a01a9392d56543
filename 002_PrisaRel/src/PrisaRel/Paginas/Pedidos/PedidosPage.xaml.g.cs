using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PrisaRel.Paginas.Pedidos {
    public partial class PedidosPage : ContentPage {
        Label empleadoLabel, numVehiculoLabel, fechaTrabajoLabel, clienteLabel, clienteLabel1, lblTotal, productoRegistradoLabel;
        Picker PickerPrioridad, PickerEmpleado, PickerProducto;
        DatePicker DatePickerFechaPedido;
        TimePicker TimePickerHoraPedido;
        Entry entryObservaciones, entryCantidad;
        Button btnAgregarProducto, btnRegistrar;
        ListView expedientesListView;

        private void InitializeComponent() {
            var blue = Color.FromRgb(31, 138, 202);
            double largeLabel = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double mediumLabel = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            Grid FormRow(string caption, View input)
            {
                var grid = new Grid
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    RowSpacing = 0,
                    ColumnSpacing = 10,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var label = new Label
                {
                    Text = caption,
                    TextColor = blue,
                    FontSize = mediumLabel,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);

                Grid.SetRow(input, 0);
                Grid.SetColumn(input, 1);
                grid.Children.Add(input);
                return grid;
            }

            Title = "ZalbeTro - Pedidos";

            var rootStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                BackgroundColor = blue
            };

            // Header
            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = blue,
                Padding = new Thickness(10, 0, 0, 10)
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerFrame = new Frame
            {
                BackgroundColor = blue,
                Margin = new Thickness(0),
                CornerRadius = 10f,
                HasShadow = false,
                Padding = new Thickness(10, 10, 10, 10)
            };
            Grid.SetRow(headerFrame, 0);
            Grid.SetColumn(headerFrame, 0);

            var headerContent = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            headerContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var logoButton = new Button
            {
                Margin = new Thickness(0, 20, 0, 0),
                CornerRadius = 20,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                ImageSource = ImageSource.FromFile("eldarix_icono.png "),
                BorderWidth = 0
            };
            Grid.SetColumn(logoButton, 0);
            Grid.SetRow(logoButton, 0);
            headerContent.Children.Add(logoButton);

            var employeeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0),
                Spacing = 3
            };
            Grid.SetColumn(employeeStack, 0);
            Grid.SetRow(employeeStack, 1);
            empleadoLabel = new Label
            {
                Text = "Empleado",
                TextColor = Color.White,
                FontSize = 14
            };
            employeeStack.Children.Add(empleadoLabel);
            headerContent.Children.Add(employeeStack);

            var infoGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(infoGrid, 0);
            Grid.SetColumn(infoGrid, 1);
            Grid.SetRowSpan(infoGrid, 2);
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var titleGrid = new Grid();
            Grid.SetRow(titleGrid, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var titleLabel = new Label
            {
                Text = "Pedidos",
                TextColor = Color.White,
                FontSize = 20,
                Margin = new Thickness(0)
            };
            Grid.SetColumn(titleLabel, 0);
            titleGrid.Children.Add(titleLabel);
            infoGrid.Children.Add(titleGrid);

            var vehicleGrid = new Grid();
            Grid.SetRow(vehicleGrid, 1);
            vehicleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            vehicleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var vehicleCaption = new Label
            {
                Text = "Vehículo",
                TextColor = Color.White,
                FontSize = 14,
                Margin = new Thickness(0)
            };
            Grid.SetColumn(vehicleCaption, 0);
            vehicleGrid.Children.Add(vehicleCaption);
            numVehiculoLabel = new Label
            {
                Text = "vehículo",
                TextColor = Color.Yellow,
                FontSize = 14,
                Margin = new Thickness(0)
            };
            Grid.SetColumn(numVehiculoLabel, 1);
            vehicleGrid.Children.Add(numVehiculoLabel);
            infoGrid.Children.Add(vehicleGrid);

            var workDateGrid = new Grid();
            Grid.SetRow(workDateGrid, 2);
            workDateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            workDateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var workDateCaption = new Label
            {
                Text = "Fecha trabajo:",
                TextColor = Color.White,
                FontSize = 14
            };
            Grid.SetColumn(workDateCaption, 0);
            workDateGrid.Children.Add(workDateCaption);
            fechaTrabajoLabel = new Label
            {
                Text = "fecha",
                TextColor = Color.Yellow,
                FontSize = 14
            };
            Grid.SetColumn(fechaTrabajoLabel, 1);
            workDateGrid.Children.Add(fechaTrabajoLabel);
            infoGrid.Children.Add(workDateGrid);

            headerContent.Children.Add(infoGrid);
            headerFrame.Content = headerContent;
            headerGrid.Children.Add(headerFrame);
            rootStack.Children.Add(headerGrid);

            // Section title and total
            var sectionGrid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = blue,
                Padding = new Thickness(0, 0, 0, 0)
            };
            sectionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            clienteLabel = new Label
            {
                Text = "Registro de pedido",
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = largeLabel,
                TextColor = Color.White
            };
            Grid.SetColumn(clienteLabel, 0);
            Grid.SetRow(clienteLabel, 0);
            sectionGrid.Children.Add(clienteLabel);

            lblTotal = new Label
            {
                Text = "",
                FontSize = largeLabel,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(lblTotal, 1);
            Grid.SetRow(lblTotal, 0);
            sectionGrid.Children.Add(lblTotal);
            rootStack.Children.Add(sectionGrid);

            // Form
            var formScroll = new ScrollView();
            var formStack = new StackLayout { BackgroundColor = Color.White };

            PickerPrioridad = new Picker { TextColor = blue };
            formStack.Children.Add(FormRow("Prioridad", PickerPrioridad));

            DatePickerFechaPedido = new DatePicker { TextColor = blue };
            formStack.Children.Add(FormRow("Fecha de pedido", DatePickerFechaPedido));

            TimePickerHoraPedido = new TimePicker { TextColor = blue };
            formStack.Children.Add(FormRow("Hora de pedido", TimePickerHoraPedido));

            PickerEmpleado = new Picker { TextColor = blue };
            formStack.Children.Add(FormRow("Empleado asignado", PickerEmpleado));

            entryObservaciones = new Entry
            {
                Placeholder = "Observaciones",
                TextColor = blue,
                Keyboard = Keyboard.Text,
                HorizontalTextAlignment = TextAlignment.End
            };
            formStack.Children.Add(FormRow("Observaciones", entryObservaciones));

            clienteLabel1 = new Label
            {
                Text = "selección de productos",
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = largeLabel,
                TextColor = Color.White,
                BackgroundColor = blue
            };
            formStack.Children.Add(clienteLabel1);

            PickerProducto = new Picker
            {
                TitleColor = Color.Gray,
                TextColor = blue
            };
            PickerProducto.SetBinding(Picker.ItemsSourceProperty, "itemsTipoGasto");
            PickerProducto.ItemDisplayBinding = new Binding("itemsTipoGasto");
            PickerProducto.SetBinding(Picker.SelectedItemProperty, "itemsTipoGasto");
            PickerProducto.SelectedIndexChanged += PickerGasto_SelectedIndexChanged;
            formStack.Children.Add(FormRow("Producto", PickerProducto));

            entryCantidad = new Entry
            {
                Text = "",
                Keyboard = Keyboard.Numeric,
                TextColor = blue,
                HorizontalTextAlignment = TextAlignment.End
            };
            formStack.Children.Add(FormRow("Cantidad", entryCantidad));

            btnAgregarProducto = new Button
            {
                CornerRadius = 15,
                HeightRequest = 40,
                WidthRequest = 40,
                BackgroundColor = blue,
                Text = "Añadir producto",
                TextColor = Color.White,
                FontSize = 10,
                Margin = new Thickness(200, 10, 20, 10)
            };
            btnAgregarProducto.Clicked += btnAgregarProducto_clicked;
            formStack.Children.Add(btnAgregarProducto);

            productoRegistradoLabel = new Label
            {
                Text = "Productos registrados:0",
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = largeLabel,
                TextColor = Color.White,
                BackgroundColor = blue
            };
            formStack.Children.Add(productoRegistradoLabel);

            expedientesListView = new ListView
            {
                SeparatorColor = blue,
                RowHeight = 50,
                HeightRequest = 10
            };
            expedientesListView.SetBinding(ListView.ItemsSourceProperty, "itemsProductoRegistro");
            expedientesListView.ItemTapped += ExpedientesListView_ItemTapped;

            expedientesListView.ItemTemplate = CrearPlantillaProductoRegistrado();
            formStack.Children.Add(expedientesListView);

            btnRegistrar = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = blue,
                Text = "Registrar pedido",
                TextColor = Color.White,
                FontSize = 20,
                Margin = new Thickness(10, 10, 20, 10)
            };
            btnRegistrar.Clicked += btnRegistrar_clicked;
            formStack.Children.Add(btnRegistrar);

            formScroll.Content = formStack;
            rootStack.Children.Add(formScroll);
            Content = rootStack;
        }
    }
}
