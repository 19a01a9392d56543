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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VntasConsultasPage : ContentPage
    {
        public static Label empleadoLabel;
        public static Label numVehiculoLabel;
        public static Label fechaTrabajoLabel;

        public static DatePicker EntryFecha;
        public static Button btnFinger;

        public static Label lblTotal;
        public static Label lblTotalVale;
        public static Label lblTotalPendiente;
        public static Label lblTotalCobrado;

        public static CarouselView carouselConductores;

        public static int empleadoLogueado;

        public static bool TouchAutori;

        public static string PeticionConsultaVentas()
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create
                (Constantes.URL_WEBSERVICE + "Zalbetro/ws_consulta/f_consulta_ventas.php");

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            string pardatos = "empresaId=" + Constantes.empresaLogueada + "&empleadoId=" +
                VntasConsultasPage.empleadoLogueado.ToString() +
                "&fecha_ocupacion=" + Constantes.ObtenerFechaHoraActualMYSQL();

            // Encoded as ASCII, so any non-ASCII character in the values is replaced before
            // sending.
            var data = Encoding.ASCII.GetBytes(pardatos);

            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            var response = (System.Net.HttpWebResponse)request.GetResponse();

            // The whole response body is returned as raw text, with no check of the status code.
            var responseString = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();

            return responseString;
        }
        /// <summary>
        /// Deserialises the response and fills the static labels and carousel; it touches UI
        /// controls, so it has to run on the UI thread.
        /// </summary>
        public static void ConstruirCarouselda(byte[] bDatosJson)
        {
            //  Obtengo el array de los datos de consulta de ventas
            string jsonData = System.Text.Encoding.Default.GetString(bDatosJson);
            // If the text is not valid JSON this throws, and ConsultaServidorWeb then shows the
            // lost-connection page.
            ListadoConductoresConsultaOerga jsonListado = JsonConvert.DeserializeObject<ListadoConductoresConsultaOerga>(jsonData);

            //  Cargo en control datos generales
            empleadoLabel.Text = jsonListado.empleado;
            numVehiculoLabel.Text = jsonListado.num_vehiculo;
            fechaTrabajoLabel.Text = jsonListado.fecha_trabajo;
            lblTotal.Text = jsonListado.Debe.ToString();
            lblTotalVale.Text = jsonListado.Haber.ToString();
            // Zero or negative pending amounts are both shown as "0".
            if (jsonListado.Pendiente>0)
                lblTotalPendiente.Text = jsonListado.Pendiente.ToString();
            else
                lblTotalPendiente.Text = "0";
            lblTotalCobrado.Text = jsonListado.Cobrado.ToString();

            //  Limpiar objeto
            carouselConductores.ItemsSource = null;

            //  Lo copio en el objeto listado de ventas
            carouselConductores.ItemsSource = jsonListado.ventas;
        }
        /// <summary>
        /// Any exception (network, HTTP or JSON) ends on the lost-connection modal, so that page
        /// also stands for server and parse errors.
        /// </summary>
        public static async Task ConsultaServidorWeb()
        {
            try
            {
                //  Comprobar si hay internet activo
                var current = Connectivity.NetworkAccess;

                if (current == NetworkAccess.Internet)
                {
                    // The request blocks, so it runs on a worker thread; the await comes back on
                    // the UI thread before the carousel is built.
                    byte[] bDatosJson = await Task.Run(() => Encoding.UTF8.GetBytes(PeticionConsultaVentas()));

                    ConstruirCarouselda(bDatosJson);

                    // Brings the carousel back to the first sale after a new result is loaded.
                    carouselConductores.CurrentItem = 0;
                }
                else
                {
                    // Pagina para mostrar error cuando no hay conexion
                    await Application.Current.MainPage.Navigation.PushModalAsync(
                        new Paginas.ManejoErrores.LostConnection(), true);
                }
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                Console.WriteLine(error);
                //  Pagina para mostrar error cuando no hay conexion
                await Application.Current.MainPage.Navigation.PushModalAsync(
                    new Paginas.ManejoErrores.LostConnection(), true);
            }
        }

        //  Constructor
        public VntasConsultasPage()
        {
            InitializeComponent();

            // Each new page instance asks for the fingerprint again, even though the flag is
            // static and shared.
            VntasConsultasPage.TouchAutori = false;
        }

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
                ItemTemplate = new DataTemplate(CrearPlantillaVenta)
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

        //  EVENTOS
        private async void OnCaptureClicked(object sender, EventArgs e)
        {
            root.Content = carouselConductores;
        }

        private async  void BtnFinger_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Once a check succeeds, later taps skip the prompt until a new page resets
                // TouchAutori.
                var autenticado = await HuellaDigital();

                if (autenticado)
                {
                    //  Miro si hay conexión a internet para lanzar la consulta
                    await ConsultaServidorWeb();
                }
                else
                {
                    //  Pagina para mostrar error cuando no se autoriza la huella
                    await Application.Current.MainPage.Navigation.PushModalAsync(
                        new Paginas.ManejoErrores.ErrorTouchNoAutorizado(), true);
                }
            }
            catch
            {
            }

        }

        //  Métodos

        //  Metodo para identificación de huella digital
        public async Task<bool> HuellaDigital()
        {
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

            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    // Kept static so that coming back from the background does not prompt again.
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
