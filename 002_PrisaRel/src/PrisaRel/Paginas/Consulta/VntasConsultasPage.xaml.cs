/*
 * Builds the sales-query screen in code: a header showing employee, vehicle and work date, a date
 * picker with a search button, a frame of sale totals, and a carousel whose items are drawn by
 * TicketTemplate. The controls sit in public static fields so other code can set their text, and
 * each new page instance replaces them. HuellaDigital prompts for fingerprint authentication and
 * caches success in TouchAutori.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System.Threading;

namespace PrisaRel.Paginas.Consulta
{
    public partial class VntasConsultasPage : ContentPage
    {
        /// <summary>
        /// Static, so only the most recently built page's labels are reachable here.
        /// </summary>
        public static Label empleadoLabel;
        public static Label numVehiculoLabel;
        public static Label fechaTrabajoLabel;

        public static DatePicker EntryFecha;
        public static Button btnFinger;

        public static Label lblTotal;
        public static Label lblTotalVale;
        public static Label lblTotalPendiente;
        public static Label lblTotalCobrado;

        /// <summary>
        /// Its ItemsSource is bound to the "ventas" property of whatever BindingContext the page
        /// receives.
        /// </summary>
        public static CarouselView carouselConductores;

        public static int empleadoLogueado;

        /// <summary>
        /// Shared by all instances, and set to true only by a successful fingerprint check.
        /// </summary>
        public static bool TouchAutori;

        //  Construcción de la interfaz
        private void InitializeComponent()
        {
            Color azul = Color.FromHex("#1F8ACA");
            double tamMicro = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            Title = "ZalbeTro - consulta de ventas.";

            //  Cabecera: logo, empleado, vehículo y fecha de trabajo
            var btnLogo = new Button
            {
                Margin = new Thickness(0, 20, 0, 0),
                CornerRadius = 20,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azul,
                ImageSource = "eldarix_icono.png ",
                BorderWidth = 0
            };

            empleadoLabel = new Label
            {
                Text = "Empleado",
                TextColor = Color.White,
                FontSize = 14
            };

            var stackEmpleado = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0),
                Spacing = 3,
                Children = { empleadoLabel }
            };

            var gridTitulo = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
            };
            gridTitulo.Children.Add(new Label
            {
                Text = "Consulta de ventas",
                TextColor = Color.White,
                FontSize = 20,
                Margin = new Thickness(0)
            }, 0, 0);

            var gridVehiculo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            gridVehiculo.Children.Add(new Label
            {
                Text = "Vehículo",
                TextColor = Color.White,
                FontSize = 14,
                Margin = new Thickness(0)
            }, 0, 0);
            numVehiculoLabel = new Label
            {
                Text = "vehículo",
                TextColor = Color.Yellow,
                FontSize = 14,
                Margin = new Thickness(0)
            };
            gridVehiculo.Children.Add(numVehiculoLabel, 1, 0);

            var gridFechaTrabajo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            gridFechaTrabajo.Children.Add(new Label
            {
                Text = "Fecha trabajo:",
                TextColor = Color.White,
                FontSize = 14
            }, 0, 0);
            fechaTrabajoLabel = new Label
            {
                Text = "fecha",
                TextColor = Color.Yellow,
                FontSize = 14
            };
            gridFechaTrabajo.Children.Add(fechaTrabajoLabel, 1, 0);

            var gridInfo = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridInfo.Children.Add(gridTitulo, 0, 0);
            gridInfo.Children.Add(gridVehiculo, 0, 1);
            gridInfo.Children.Add(gridFechaTrabajo, 0, 2);

            var gridDatos = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridDatos.Children.Add(btnLogo, 0, 0);
            gridDatos.Children.Add(stackEmpleado, 0, 1);
            gridDatos.Children.Add(gridInfo, 1, 2, 0, 2);

            var frameCabecera = new Frame
            {
                BackgroundColor = azul,
                Margin = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                Padding = new Thickness(10, 10, 10, 10),
                Content = gridDatos
            };

            var gridCabecera = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = azul,
                Padding = new Thickness(10, 0, 0, 10),
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            gridCabecera.Children.Add(frameCabecera, 0, 0);

            //  Fecha de consulta y botón de huella
            EntryFecha = new DatePicker
            {
                FontSize = 18,
                TextColor = Color.White,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };

            btnFinger = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azul,
                ImageSource = "Lupa.png",
                BorderWidth = 2
            };
            btnFinger.Clicked += BtnFinger_Clicked;

            var gridConsulta = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(120) },
                    new ColumnDefinition { Width = new GridLength(50) }
                }
            };
            gridConsulta.Children.Add(new Label
            {
                Text = "Fecha de consulta:",
                TextColor = Color.White,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = azul
            }, 0, 0);
            gridConsulta.Children.Add(EntryFecha, 1, 0);
            gridConsulta.Children.Add(btnFinger, 2, 0);

            var frameConsulta = new Frame
            {
                BackgroundColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridConsulta
            };

            //  Resumen total de ventas
            var gridResumen = new Grid
            {
                Margin = new Thickness(10, 0, 0, 10),
                ColumnSpacing = 2,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(15) },
                    new RowDefinition { Height = new GridLength(15) },
                    new RowDefinition { Height = new GridLength(15) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridResumen.Children.Add(new Label
            {
                Text = "Resumen total de ventas",
                TextColor = azul,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 3, 0, 1);

            //  Total
            var gridTotal = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridTotal.Children.Add(new Label
            {
                Text = "Total:",
                TextColor = azul,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            lblTotal = new Label
            {
                Text = "0€",
                TextColor = Color.Gray,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            gridTotal.Children.Add(lblTotal, 1, 0);
            gridResumen.Children.Add(gridTotal, 1, 2);

            //  Vale
            var gridVale = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridVale.Children.Add(new Label
            {
                Text = "Vale:",
                TextColor = azul,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            lblTotalVale = new Label
            {
                Text = "0€",
                TextColor = Color.Gray,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            gridVale.Children.Add(lblTotalVale, 1, 0);
            gridResumen.Children.Add(gridVale, 0, 1);

            //  Pendiente
            var gridPendiente = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridPendiente.Children.Add(new Label
            {
                Text = "Pdte.:",
                TextColor = azul,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            lblTotalPendiente = new Label
            {
                Text = "0€",
                TextColor = Color.Gray,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            gridPendiente.Children.Add(lblTotalPendiente, 1, 0);
            gridResumen.Children.Add(gridPendiente, 1, 1);

            //  Cobrado
            var gridCobrado = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridCobrado.Children.Add(new Label
            {
                Text = "Cobrado:",
                TextColor = azul,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);
            lblTotalCobrado = new Label
            {
                Text = "0€",
                TextColor = Color.Gray,
                FontSize = tamMicro,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            gridCobrado.Children.Add(lblTotalCobrado, 1, 0);
            gridResumen.Children.Add(gridCobrado, 2, 1);

            var frameResumen = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridResumen
            };

            //  Listado de ventas
            carouselConductores = new CarouselView
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                ItemTemplate = new DataTemplate(new TicketTemplate { root = this }.LoadDataTemplate)
            };
            carouselConductores.SetBinding(ItemsView.ItemsSourceProperty, "ventas");

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                BackgroundColor = azul,
                Children =
                {
                    gridCabecera,
                    frameConsulta,
                    frameResumen,
                    carouselConductores
                }
            };
        }

        //  Métodos

        //  Metodo para identificación de huella digital
        public async Task<bool> HuellaDigital()
        {
            // While TouchAutori is true, this returns true at once without showing a prompt.
            bool autenticado;

            //  Por si se va por fondo y vuelve a entrar al ciclo comprueba si se ha quedado autenticado
            if (VntasConsultasPage.TouchAutori == true)
                return true;

            var request = new AuthenticationRequestConfiguration("ZALBETRO", "Identifícate con la huella dactilar!")
            {
                AllowAlternativeAuthentication = true,
                CancelTitle = "Cancelar"
            };

            var cts = new CancellationTokenSource();
            var result = await CrossFingerprint.Current.AuthenticateAsync(request, cts.Token);

            cts.Token.ThrowIfCancellationRequested();

            // Every status other than Succeeded returns false and leaves TouchAutori unchanged.
            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    VntasConsultasPage.TouchAutori = true;
                    autenticado = true;
                    break;
                case FingerprintAuthenticationResultStatus.Failed:
                case FingerprintAuthenticationResultStatus.Canceled:
                case FingerprintAuthenticationResultStatus.UserFallback:
                case FingerprintAuthenticationResultStatus.FallbackNotAvailable:
                case FingerprintAuthenticationResultStatus.TooManyAttempts:
                case FingerprintAuthenticationResultStatus.NotAvailable:
                default:
                    autenticado = false;
                    break;
            }

            return autenticado;
        }
    }
}
