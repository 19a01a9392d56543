/*
 * Builds a customer returns screen entirely in code. The screen has a blue header showing
 * employee, vehicle, work date, customer, action and ticket, then a row of three buttons, then two
 * alternative panels, priced and unpriced. Each panel holds a totals row, a sales list, an hidden
 * warehouse picker, a payment picker, a quantity entry with a stepper, and a product list.
 * InitializeComponent creates the controls and registers them by name. The constructor then reads
 * them back into static fields, so both panels' lists use the same tap handlers and binding paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Clases;
using Plugin.BLE;
using Plugin.NFC;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.Contracts;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Acr.UserDialogs;
using System.Net;
using System.Net.Http;
using System.Data;

namespace PrisaRel.Paginas.Devolucion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevolucionPage : ContentPage
    {
        #region Atributos


        /// <summary>
        /// Static, so every page instance shares these references and the most recently built page
        /// overwrites them.
        /// </summary>
        public static Label numVehiculoLabel, empleadoLabel, accionLabel, ticketLabel, fechaTrabajoLabel, clienteLabel, lblTotal;

        public static ListView ventasListView, productosListView, ventasListViewSinPrecio, productosListViewSinPrecio;
        
        public static Picker pickerMaterial, pickerFormaPago, pickerMaterialSinPrecio, pickerFormaPagoSinPrecio;

        public static Entry entryCantidad, entryCantidadSinPrecio;

        public static Stepper stepperCantidad, stepperCantidadSinPrecio;

        public static StackLayout panelPrecio, panelSinPrecio;

        public static Button btnFinger, btnGuiar, btnMasivo;

        /// <summary>
        /// Instance fields for the panels, pickers and steppers; their lowercase static
        /// counterparts are filled only in the constructor, through the name scope.
        /// </summary>
        StackLayout PanelPrecio, PanelSinPrecio;

        Picker PickerMaterial, PickerFormaPago, PickerMaterialSinPrecio, PickerFormaPagoSinPrecio;

        Stepper StepCantidad, StepCantidadSinPrecio;

        #endregion Atributos

        #region Diseño

        /// <summary>
        /// Stands in for the XAML-generated method. Controls must be created before the name scope
        /// at the end registers them, because the constructor's FindByName lookups depend on those
        /// exact registered names.
        /// </summary>
        void InitializeComponent()
        {
            Title = "ZalbeTro - Devolución";

            Color azul = Color.FromHex("#1F8ACA");
            Color azulBorde = Color.FromHex("#1089DE");

            /* Fila de la cabecera con un texto blanco y un valor amarillo */
            Grid CrearFilaCabecera(string texto, Label valor)
            {
                Grid fila = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                    }
                };

                fila.Children.Add(new Label { Text = texto, TextColor = Color.White, FontSize = 14 }, 0, 0);
                fila.Children.Add(valor, 1, 0);

                return fila;
            }

            /* Etiqueta 'Unds.' de los paneles */
            Label CrearEtiquetaUnidades()
            {
                return new Label
                {
                    Text = "Unds.",
                    TextColor = azul,
                    BackgroundColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }

            #region Cabecera

            Button logoButton = new Button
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
            Grid.SetColumn(logoButton, 0);
            Grid.SetRow(logoButton, 0);

            empleadoLabel = new Label { Text = "Empleado", TextColor = Color.White, FontSize = 14 };

            StackLayout empleadoStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0),
                Spacing = 3,
                Children = { empleadoLabel }
            };
            Grid.SetColumn(empleadoStack, 0);
            Grid.SetRow(empleadoStack, 1);

            Grid datosGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };
            Grid.SetRow(datosGrid, 0);
            Grid.SetColumn(datosGrid, 1);
            Grid.SetRowSpan(datosGrid, 2);

            Grid tituloGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                }
            };
            tituloGrid.Children.Add(new Label { Text = "Devolución Cliente", TextColor = Color.White, FontSize = 20, Margin = new Thickness(0) }, 0, 0);
            datosGrid.Children.Add(tituloGrid, 0, 0);

            numVehiculoLabel = new Label { Text = "vehículo", TextColor = Color.Yellow, FontSize = 14, Margin = new Thickness(0) };
            fechaTrabajoLabel = new Label { Text = "fecha", TextColor = Color.Yellow, FontSize = 14 };
            clienteLabel = new Label { Text = "cliente", TextColor = Color.Yellow, FontSize = 14 };
            accionLabel = new Label { Text = "accion", TextColor = Color.Yellow, FontSize = 14 };
            ticketLabel = new Label { Text = "accion", TextColor = Color.Yellow, FontSize = 14 };

            datosGrid.Children.Add(CrearFilaCabecera("Vehículo", numVehiculoLabel), 0, 1);
            datosGrid.Children.Add(CrearFilaCabecera("Fecha trabajo:", fechaTrabajoLabel), 0, 2);
            datosGrid.Children.Add(CrearFilaCabecera("Cliente:", clienteLabel), 0, 3);
            datosGrid.Children.Add(CrearFilaCabecera("Acción:", accionLabel), 0, 4);
            datosGrid.Children.Add(CrearFilaCabecera("Ticket:", ticketLabel), 0, 5);

            Grid cabeceraGrid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };
            cabeceraGrid.Children.Add(logoButton);
            cabeceraGrid.Children.Add(empleadoStack);
            cabeceraGrid.Children.Add(datosGrid);

            Frame cabeceraFrame = new Frame
            {
                BackgroundColor = azul,
                Margin = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                Padding = new Thickness(10),
                Content = cabeceraGrid
            };

            Grid marcoGrid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = azul,
                Padding = new Thickness(10, 0, 5, 0),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            marcoGrid.Children.Add(cabeceraFrame, 0, 0);

            #endregion Cabecera

            #region Botones

            btnFinger = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                ImageSource = "impresora.png",
                BorderWidth = 2
            };
            btnFinger.Clicked += BtnFinger_Clicked;

            btnGuiar = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azulBorde,
                ImageSource = "coche.png",
                BorderWidth = 2
            };
            btnGuiar.Clicked += BtnGuiar_Clicked;

            btnMasivo = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azulBorde,
                ImageSource = "mas.png",
                BorderWidth = 2
            };
            btnMasivo.Clicked += btnMasivo_Clicked;

            StackLayout botonesStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = azul,
                Padding = new Thickness(10, 10, -10, -10),
                Children = { btnFinger, btnGuiar, btnMasivo }
            };

            #endregion Botones

            #region Panel con precio

            Grid totalGrid = new Grid
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) }
                }
            };

            totalGrid.Children.Add(new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                Text = "Devoluciones realizadas",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = azul
            }, 0, 0);

            lblTotal = new Label
            {
                Text = "100€",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = azul,
                VerticalOptions = LayoutOptions.End
            };
            totalGrid.Children.Add(lblTotal, 1, 0);

            ventasListView = new ListView
            {
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.Default,
                BackgroundColor = Color.White
            };
            ventasListView.SetBinding(ListView.ItemsSourceProperty, new Binding("items"));
            ventasListView.ItemTapped += VentasListView_ItemTapped;

            PickerMaterial = new Picker
            {
                IsVisible = false,
                Title = "Almacén",
                BackgroundColor = Color.White,
                TextColor = azul
            };
            PickerMaterial.SetBinding(Picker.ItemsSourceProperty, new Binding("almacenes"));
            PickerMaterial.ItemDisplayBinding = new Binding("almacenes");
            PickerMaterial.SetBinding(Picker.SelectedItemProperty, new Binding("almacenes"));

            PickerFormaPago = new Picker
            {
                Title = "Forma de pago",
                TitleColor = Color.White,
                BackgroundColor = Color.White,
                TextColor = azul
            };

            entryCantidad = new Entry
            {
                WidthRequest = 50,
                Text = "1",
                TextColor = azul,
                Background = new SolidColorBrush(Color.White),
                HorizontalTextAlignment = TextAlignment.End
            };

            StepCantidad = new Stepper
            {
                Increment = 1,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = azul
            };
            StepCantidad.ValueChanged += Stepper_ValueChanged;

            StackLayout cantidadStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0),
                        Children = { CrearEtiquetaUnidades(), entryCantidad }
                    },
                    StepCantidad
                }
            };

            productosListView = new ListView
            {
                SeparatorColor = azul,
                BackgroundColor = Color.White
            };
            productosListView.SetBinding(ListView.ItemsSourceProperty, new Binding("itemsProductos"));
            productosListView.ItemTapped += ProductosListView_ItemTapped;

            PanelPrecio = new StackLayout
            {
                IsVisible = false,
                Children = { totalGrid, ventasListView, PickerMaterial, PickerFormaPago, cantidadStack, productosListView }
            };

            #endregion Panel con precio

            #region Panel sin precio

            Grid cabeceraSinPrecioGrid = new Grid
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) }
                }
            };

            ventasListViewSinPrecio = new ListView
            {
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.Default,
                BackgroundColor = Color.White
            };
            ventasListViewSinPrecio.SetBinding(ListView.ItemsSourceProperty, new Binding("items"));
            ventasListViewSinPrecio.ItemTapped += VentasListView_ItemTapped;

            PickerMaterialSinPrecio = new Picker
            {
                IsVisible = false,
                Title = "Almacén",
                BackgroundColor = Color.White,
                TextColor = azul
            };
            PickerMaterialSinPrecio.SetBinding(Picker.ItemsSourceProperty, new Binding("almacenes"));
            PickerMaterialSinPrecio.ItemDisplayBinding = new Binding("almacenes");
            PickerMaterialSinPrecio.SetBinding(Picker.SelectedItemProperty, new Binding("almacenes"));

            PickerFormaPagoSinPrecio = new Picker
            {
                Title = "Forma de pago",
                TitleColor = Color.White,
                BackgroundColor = Color.White,
                TextColor = azul
            };

            entryCantidadSinPrecio = new Entry
            {
                WidthRequest = 50,
                Text = "1",
                TextColor = azul,
                Background = new SolidColorBrush(Color.White),
                HorizontalTextAlignment = TextAlignment.End
            };

            StepCantidadSinPrecio = new Stepper
            {
                Increment = 1,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = azul
            };
            StepCantidadSinPrecio.ValueChanged += StepperSinPrecio_ValueChanged;

            StackLayout cantidadSinPrecioStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(0),
                        Children = { CrearEtiquetaUnidades(), entryCantidadSinPrecio }
                    },
                    StepCantidadSinPrecio
                }
            };

            productosListViewSinPrecio = new ListView
            {
                SeparatorColor = azul,
                BackgroundColor = Color.White
            };
            productosListViewSinPrecio.SetBinding(ListView.ItemsSourceProperty, new Binding("itemsProductos"));
            productosListViewSinPrecio.ItemTapped += ProductosListView_ItemTapped;

            PanelSinPrecio = new StackLayout
            {
                IsVisible = true,
                Children = { cabeceraSinPrecioGrid, ventasListViewSinPrecio, PickerMaterialSinPrecio, PickerFormaPagoSinPrecio, cantidadSinPrecioStack, productosListViewSinPrecio }
            };

            #endregion Panel sin precio

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = azul,
                Children = { marcoGrid, botonesStack, PanelPrecio, PanelSinPrecio }
            };

            /* Nombres para FindByName */
            Xamarin.Forms.Internals.INameScope nombres = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nombres);

            nombres.RegisterName("empleadoLabel", empleadoLabel);
            nombres.RegisterName("numVehiculoLabel", numVehiculoLabel);
            nombres.RegisterName("fechaTrabajoLabel", fechaTrabajoLabel);
            nombres.RegisterName("clienteLabel", clienteLabel);
            nombres.RegisterName("accionLabel", accionLabel);
            nombres.RegisterName("ticketLabel", ticketLabel);
            nombres.RegisterName("btnFinger", btnFinger);
            nombres.RegisterName("btnGuiar", btnGuiar);
            nombres.RegisterName("btnMasivo", btnMasivo);
            nombres.RegisterName("PanelPrecio", PanelPrecio);
            nombres.RegisterName("lblTotal", lblTotal);
            nombres.RegisterName("ventasListView", ventasListView);
            nombres.RegisterName("PickerMaterial", PickerMaterial);
            nombres.RegisterName("PickerFormaPago", PickerFormaPago);
            nombres.RegisterName("entryCantidad", entryCantidad);
            nombres.RegisterName("StepCantidad", StepCantidad);
            nombres.RegisterName("productosListView", productosListView);
            nombres.RegisterName("PanelSinPrecio", PanelSinPrecio);
            nombres.RegisterName("ventasListViewSinPrecio", ventasListViewSinPrecio);
            nombres.RegisterName("PickerMaterialSinPrecio", PickerMaterialSinPrecio);
            nombres.RegisterName("PickerFormaPagoSinPrecio", PickerFormaPagoSinPrecio);
            nombres.RegisterName("entryCantidadSinPrecio", entryCantidadSinPrecio);
            nombres.RegisterName("StepCantidadSinPrecio", StepCantidadSinPrecio);
            nombres.RegisterName("productosListViewSinPrecio", productosListViewSinPrecio);
        }

        #endregion Diseño

        #region Constructor
        public DevolucionPage()
        {
            // Must run first, because the lookups below rely on the name scope it attaches to the
            // page.
            InitializeComponent();


            #region Controles

            // Each lookup returns the same object created above, mapping registered names to
            // statics, for example "StepCantidad" to stepperCantidad and "PanelPrecio" to
            // panelPrecio.
            empleadoLabel = this.FindByName<Label>("empleadoLabel");
            numVehiculoLabel = this.FindByName<Label>("numVehiculoLabel");
            fechaTrabajoLabel = this.FindByName<Label>("fechaTrabajoLabel");
            clienteLabel = this.FindByName<Label>("clienteLabel");
            accionLabel = this.FindByName<Label>("accionLabel");
            ticketLabel = this.FindByName<Label>("ticketLabel");
            btnFinger =  this.FindByName<Button>("btnFinger");
            btnGuiar =  this.FindByName<Button>("btnGuiar");
            btnMasivo = this.FindByName<Button>("btnMasivo");
            panelPrecio =  this.FindByName<StackLayout>("PanelPrecio");
            lblTotal = this.FindByName<Label>("lblTotal");
            ventasListView = this.FindByName<ListView>("ventasListView");
            pickerMaterial = this.FindByName<Picker>("PickerMaterial");
            pickerFormaPago = this.FindByName<Picker>("PickerFormaPago");
            entryCantidad = this.FindByName<Entry>("entryCantidad");
            stepperCantidad = this.FindByName<Stepper>("StepCantidad");
            productosListView = this.FindByName<ListView>("productosListView");
            panelSinPrecio = this.FindByName<StackLayout>("PanelSinPrecio");
            ventasListViewSinPrecio = this.FindByName<ListView>("ventasListViewSinPrecio");
            pickerMaterialSinPrecio = this.FindByName<Picker>("PickerMaterialSinPrecio");
            pickerFormaPagoSinPrecio = this.FindByName<Picker>("PickerFormaPagoSinPrecio");
            entryCantidadSinPrecio = this.FindByName<Entry>("entryCantidadSinPrecio");
            stepperCantidadSinPrecio = this.FindByName<Stepper>("StepCantidadSinPrecio");
            productosListViewSinPrecio = this.FindByName<ListView>("productosListViewSinPrecio");

            #endregion Controles
            
        }
        #endregion Constructor

        #region Volver Trazo WIFI

        protected override bool OnBackButtonPressed()
        {
            // Reports the hardware back press as handled, so the default navigation never runs.
            return true; // true: NO sale de la app
        }

        #endregion Volver Trazo WIFI

        #region Buscar dispositivos Bluetooth

        async Task<IReadOnlyList<IDevice>> BuscarDispositivosAsync(string nombre)
        {
            // Uses the shared Bluetooth LE adapter from the plugin's singleton.
            IAdapter adapter = CrossBluetoothLE.Current.Adapter;

            // Awaits the scan to finish before reading the discovered devices.
            await adapter.StartScanningForDevicesAsync();

            // Exact, case-sensitive match on the advertised name; the result is materialised into
            // a list.
            return adapter.DiscoveredDevices.Where(d => d.Name == nombre).ToList();
        }

        #endregion Buscar dispositivos Bluetooth

        #region Texto seguro para comandos

        /* Quita los caracteres que la shell podría interpretar */
        static string TextoSeguro(object valor)
        {
            // Convert.ToString gives an empty string for null; the fallback also covers a ToString
            // override that returns null.
            string texto = Convert.ToString(valor) ?? "";

            // Keeps word characters (Unicode letters, digits, underscore), space and . , : / # € %
            // + - @, dropping everything else; for example "A;B$(c)" becomes "ABc".
            return Regex.Replace(texto, @"[^\w .,:/#€%+\-@]", "");
        }

        #endregion Texto seguro para comandos

        #region CrearGridCompra

        /// <summary>
        /// Returns a one-row grid with a flexible description column and a fixed 100-unit quantity
        /// column; the caller must set the description text, while the quantity starts at "0".
        /// </summary>
        Grid CrearGridCompra()
        {
            Grid grid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                RowDefinitions = new RowDefinitionCollection {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto)}
                },
                ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (100, GridUnitType.Absolute) }
                }
            };

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 20, 0, 0)
            };

            Label descripcion = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Xamarin.Forms.Color.FromRgb(31, 138, 202),
                TextDecorations = TextDecorations.Underline
            };

            // Attached Grid properties set before adding, so the plain Children.Add calls below
            // place each label in its cell.
            Grid.SetRow(descripcion, 0);
            Grid.SetColumn(descripcion, 0);

            Label cantidad = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.FromRgb(31, 138, 202)
            };

            Grid.SetRow(cantidad, 0);
            Grid.SetColumn(cantidad, 1);

            grid.Children.Add(descripcion);
            grid.Children.Add(cantidad);
            return grid;
        }

        #endregion CrearGridCompra
    }
}
