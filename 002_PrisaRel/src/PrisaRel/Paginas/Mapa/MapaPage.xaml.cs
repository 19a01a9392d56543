/*
 * Shows one sales route as a map and a list of client cards. The constructor starts x, which gets
 * the device location, downloads the route's clients, sorts them by Orden, adds one pin per client
 * to a new map and one card per client to Contenedor. Each card's buttons open a visit
 * registration, a sale, the order list, the pending items or external driving directions for that
 * client. Every request uses the shared static LoginPage.usuario for its token and worker id.
 * OnAppearing checks that token each time the page is shown and refreshes it, or sends the user
 * back to login.
 */
using PrisaRelAccionesTrabajador;
using PrisaRel.Paginas.Clientes;
using PrisaRelRutas;
using PrisaRelRutasClientes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows.Input;
using PrisaRel.Api;
using PrisaRel.Paginas.Pedidos;
using PrisaRel.Paginas.Pendientes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Mapa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapaPage : ContentPage
    {
        /// <summary>
        /// Route passed in by the caller; only its Id is used, to request the route's clients.
        /// </summary>
        private RutasModel _ruta;
        /// <summary>
        /// Filled by x from the API response and then replaced by a copy sorted by Orden.
        /// </summary>
        List<RutasClientesModel> rutaClientes;
        public ICommand ButtonClickedCommand { get; set; }


        public MapaPage(RutasModel ruta)
        {
            InitializeComponent();
            Title = "ZalbeTro - Ruta";

            this._ruta = ruta;
          

            // x is async void and is not awaited, so the constructor returns at once. The map and
            // the cards appear later, when the location lookup and the download finish.
            x();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page is shown, including when the user returns from a pushed
            // page. An inactive token clears the user and replaces the whole navigation stack with
            // a new login page. Otherwise the token is replaced with a refreshed one, so later
            // requests send the new value.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }


        /// <summary>
        /// The two loads run in order: first the location, then the client list. Only a failure in
        /// the client download stops the method before the map is built.
        /// </summary>
        public async void x()
        {
            // Stays null if the lookup throws. The map is then centred on 0,0, as set further
            // down.
            Location localizacion = null;
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                localizacion = await Geolocation.GetLocationAsync(request).ConfigureAwait(true);
               
            }
            catch (Exception)
            {
                // Only a warning: the method goes on and still loads the clients.
                await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
            }

            // Loads the route-client list off the UI thread; the location lookup above has already
            // finished by this point.
            try
            {
                // getListaRutaClientes is called synchronously inside Task.Run. Task.Run unwraps
                // the ReadAsStringAsync task, so the await yields the JSON string. A failed
                // request or a failed parse lands in the catch below.
                string rutaClientesJson = await Task.Run(() => PeticionRutaClientes.getListaRutaClientes(_ruta.Id, LoginPage.usuario.Token).Content.ReadAsStringAsync()).ConfigureAwait(true);
                rutaClientes =RutasClientesModel.FromJson(rutaClientesJson).ToList();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "No se han podido cargar los clientes de la ruta", "Aceptar");
                return;
            }
            // Sorting fixes the order of the cards and the pin labels. For example, clients with
            // Orden 3, 1 and 2 are shown as 1, 2, 3.
            rutaClientes = rutaClientes.OrderBy(e => e.Orden).ToList();
            if (rutaClientes == null)
            {
                await DisplayAlert("ERROR", "No hay clientes en esa ruta", "Aceptar");
                return;
            }

            double latitude = 0;
            double longitude = 0;
            if (localizacion != null)
            {
                latitude = localizacion.Latitude;
                longitude = localizacion.Longitude;
            }
            // The map is centred on the device, or on 0,0 without a location, with a 100-mile
            // radius. It also shows the user's own position.
            var map = new Xamarin.Forms.Maps.Map(MapSpan.FromCenterAndRadius(new Position(latitude, longitude), Distance.FromMiles(100))) { IsShowingUser = true, VerticalOptions = LayoutOptions.FillAndExpand };

            for(int i = 0; i < rutaClientes.Count(); i++)
            {
                // Every client gets a pin, but crearBloque returns early for states 4 and 6. Those
                // clients get a pin and no card.
                crearBloque(rutaClientes[i]);
                var position = new Position(Convert.ToDouble(rutaClientes[i].Latitud), Convert.ToDouble(rutaClientes[i].Longitud)); // Latitude, Longitude
                // The label joins order and name. A client with Orden 2 named Ana is labelled
                // "2-Ana".
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = rutaClientes[i].Orden + "-" + rutaClientes[i].Nombre                
                };
                map.Pins.Add(pin);


            }
           
            
            // The map is added to the mapa container only after all pins are placed.
            mapa.Children.Add(map);
        }

        /// <summary>
        /// Builds one card per client and appends it to Contenedor. Cards therefore stack in the
        /// order of the calls, which is the sorted route order.
        /// </summary>
        private void crearBloque(RutasClientesModel item)
        {
            if (item.IdEstadoCliente == 4 || item.IdEstadoCliente == 6)
            {
                return;
            }
            var borde = new Frame();
            borde.Margin = 0;
            borde.ClassId = "Frame" + item.Id;
            borde.CornerRadius = 10;
            borde.HasShadow = false;
            borde.BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca");

            // Greys the card when the visit date equals the user's working date and the client has
            // no pending orders.
            if (item.FechaVisita == LoginPage.usuario.FechaTrabajo && item.PedidosPendientes == 0)
            {
                borde.BackgroundColor = Xamarin.Forms.Color.DimGray;
            }
            
          
         
            // Three 30-unit rows. Two equal star columns hold the text, and a fixed 60-unit column
            // holds the map button.
            Grid grid = new Grid
            {

                Margin = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,


                RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(30)}, new RowDefinition {Height = new GridLength(30)},new RowDefinition {Height = new GridLength(30)},

                    },

                ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Star}, new ColumnDefinition {Width = GridLength.Star},new ColumnDefinition {Width = new GridLength(60)}

                    }
            };


            Label nombre = new Label()
            {
                Text = item.Nombre,
                TextColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                FontSize = 15,
                Margin = 0,
                HorizontalTextAlignment = TextAlignment.Start
            };


            Label zona = new Label()
            {
                Text = item.Zona,
                TextColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                FontSize = 15,
                Margin = 0,
                HorizontalTextAlignment = TextAlignment.End
            };
            var favFlujosLayout = new StackLayout { Orientation = StackOrientation.Horizontal,  };

            // Shows the client's route order. This button has no command.
            favFlujosLayout.Children.Add(new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                Text = item.Orden + "   ",
                BackgroundColor = Xamarin.Forms.Color.White,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0),

            });

            favFlujosLayout.Children.Add(new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                Text = "V   ",
                BackgroundColor = Xamarin.Forms.Color.White,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0),
                Command = new Command(() => registrarVisita(item.IdCliente))

            });

            favFlujosLayout.Children.Add(new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                Text = "C   ",
                BackgroundColor = Xamarin.Forms.Color.White,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0),
                Command = new Command(() => registrarVenta(item.IdCliente))

            });

            // The P button turns yellow when the client has any pending orders. The A button below
            // does the same for Pendientes.
            var colorPedidos = new Xamarin.Forms.Color();
            if (item.PedidosPendientes == 0)
            {
                colorPedidos = Xamarin.Forms.Color.White;
            }
            else
            {
                colorPedidos = Xamarin.Forms.Color.Yellow;    
            }
            favFlujosLayout.Children.Add(new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                Text = "P   ",
                BackgroundColor = colorPedidos,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0),
                Command = new Command(() => pedidos(item.IdCliente))

            });
            var colorPendiente = new Xamarin.Forms.Color();
            if (item.Pendientes == 0)
            {
                colorPendiente = Xamarin.Forms.Color.White;
            }
            else
            {
                colorPendiente = Xamarin.Forms.Color.Yellow;    
            }


            favFlujosLayout.Children.Add(new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                Text = "A   ",
                BackgroundColor = colorPendiente,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0),

                Command = new Command(() => pendientes(item.IdCliente, item.Pendientes))

            });

            // This local Button hides the page's mapa element inside this method. The Grid
            // placement below refers to the button.
            Button mapa = new Button
            {
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 15,
                BackgroundColor = Xamarin.Forms.Color.White,
                BorderColor = Xamarin.Forms.Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                ImageSource = "POI.png",
                Padding = new Thickness(10, 0, 0, 0),
                Command =
                            new Command(() => guiar(item.Latitud, item.Longitud))
            };
            // The name goes in row 0, column 0, and the zone in row 0, column 1. The button strip
            // goes in row 2 under the name. The map button goes in column 2, spanning rows 0 and
            // 1.
            grid.Children.Add(nombre, 0, 0);
            grid.Children.Add(zona, 1, 0);

            grid.Children.Add(favFlujosLayout, 0, 2);
            Grid.SetColumnSpan(favFlujosLayout, 1);

            grid.Children.Add(mapa, 2, 0);
            Grid.SetRowSpan(mapa, 2);

            // The card is added to the page before its content is set. The grid is attached on the
            // next line.
            Contenedor.Children.Add(borde);
            borde.Content = grid;
        }

        /// <summary>
        /// Reading Result blocks the calling thread until the location task completes. The external
        /// maps app then opens in driving mode at that position.
        /// </summary>
        public async void navegarLocalizacion(Task<Location> location1)
        {
            Location result = location1.Result;
            var loc = result;
            await Xamarin.Essentials.Map.OpenAsync(loc.Latitude, loc.Longitude, new MapLaunchOptions
            {
                Name = "Cliente",
                NavigationMode = NavigationMode.Driving,

            });
        }

        /// <summary>
        /// Parses the client's string coordinates the same way as the pins. It then opens the
        /// device's maps app with driving directions, labelled "Cliente".
        /// </summary>
        public async void guiar(string latitud, string longitud)
        {
            await Xamarin.Essentials.Map.OpenAsync((Convert.ToDouble(latitud)), Convert.ToDouble(longitud), new MapLaunchOptions
            {
                Name = "Cliente",
                NavigationMode = NavigationMode.Driving,

            });
        }

        public void pendientes(int id, int cantidad)
        {
            if (cantidad > 0)
            {
                Navigation.PushAsync(new PendientesPage(id));
            }
        }

        /// <summary>
        /// Flips the visibility of the map container, so the switch hides or shows the map without
        /// rebuilding it.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (mapa.IsVisible)
            {
                mapa.IsVisible = false;
            }
            else
            {
                mapa.IsVisible = true;
            }

        }

        /// <summary>
        /// Registers a visit at the device's current position, using best accuracy. If no location
        /// is obtained, either after the alert or because the lookup returned null, no request is
        /// sent.
        /// </summary>
        private async void registrarVisita(int idCliente)
        {
            HttpResponseMessage respuesta;
            Location location = null;
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Best);
                location= await Geolocation.GetLocationAsync(request).ConfigureAwait(true);

            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
            }
            if (location != null) 
            {
                // A synchronous request that sends the client, the current worker, the location
                // and the token.
                respuesta =
                   PeticionClientesVisitas.registrarClientevisita(idCliente, LoginPage.usuario.IdTrabajador, location,LoginPage.usuario.Token);
                 
                // A 401 shows the expiry alert, clears the user and resets navigation to a new
                // login page. The status checks below still run afterwards.
                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                     await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                // Only 200 counts as success. A 404 and any other status show the same failure
                // message.
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                    return;
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    await DisplayAlert("Informacion", "Visita realizada correctamente.", "OK");
                }
                else
                {
                    await DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                    return;
                }
            }
           


    }

        /// <summary>
        /// Builds a fixed "Venta" action for the current worker. It then opens the client page for
        /// this client with that action and "0".
        /// </summary>
        private void registrarVenta(int idCliente)
        {
            var accion =new AccionesTrabajadorModel();
            accion.Id = 3;
            accion.IdAccion = 3;
            accion.IdFlujo = 2;
            accion.Descripcion = "Venta";
            accion.Activo = true;
            accion.ActivoAccionTrabajador = true;
            accion.IdTrabajador = LoginPage.usuario.IdTrabajador;
            Navigation.PushAsync(new ClientePage(idCliente,accion,"0"));
        }

        /// <summary>
        /// Pushes the order list page constructed with false.
        /// </summary>
        private void pedidos(int idclietne)
        {
            Navigation.PushAsync(new PedidosListViewPage(false));
        }


    }
}
