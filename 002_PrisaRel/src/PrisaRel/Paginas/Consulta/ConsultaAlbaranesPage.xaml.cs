/*
 * Lists one day's delivery notes for the logged-in user, grouped by worker and ticket. Pressing
 * the date button calls refreshPage, which fetches the sale lines for the picked date and merges
 * them into ticket records in datosVentas. It also adds one button per worker name. Pressing a
 * worker button rebuilds the Ventas layout from those records, so a worker's tickets appear only
 * after a search has loaded data. OnAppearing checks the session token on each appearance and
 * sends the user back to login when it has lapsed.
 */
using PrisaRel.Api;
using PrisaRelWAPPVentasTicket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Consulta
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaAlbaranesPage : ContentPage
    {
        /// <summary>
        /// Raw sale lines from the last successful fetch, sorted by worker name.
        /// </summary>
        List<WAPPVentasTicketModel> datos = new List<WAPPVentasTicketModel>();
        /// <summary>
        /// Ticket records built by refreshPage; each holds the header data and the lines of one
        /// ticket.
        /// </summary>
        List<Item> datosVentas;
        /// <summary>
        /// Subset of datosVentas for the worker whose button was last pressed.
        /// </summary>
        List<Item> datosVentasFiltrado;

        /// <summary>
        /// Worker name of the last button added; refreshPage compares each row against it so that
        /// it adds one button per run of equal names.
        /// </summary>
        string _empleado = "";
        /// <summary>
        /// Date of the last search. It starts at default(DateTime), so the first press loads the
        /// picked date.
        /// </summary>
        DateTime fechaBusqueda;

        public ConsultaAlbaranesPage()
        {
            InitializeComponent();

            // Reads LoginPage.usuario without a null check, so a logged-in user must exist before
            // the page is built.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An expired token clears the user and replaces the whole navigation stack with a new
            // login page. A live token is swapped for a refreshed one, so every appearance renews
            // the session.
            var isTokenActive = TokenHandler.tokenActivo(LoginPage.usuario.Token);
            if (!isTokenActive)
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        void refreshPage()
        {
            // Clears the previous ticket records and worker buttons first. The Ventas layout
            // itself is not cleared here, so the tickets shown earlier stay until a worker button
            // is pressed.
            datosVentas = new List<Item>();
            StackBotones.Children.Clear();
            _empleado = "";
            // The call blocks the UI thread. A status other than OK leaves datosVentas empty and
            // shows no buttons.
            HttpResponseMessage responseProductos = PeticionClientesVentasTicket.getListaVentasConsultaTicket(fechaBusqueda, LoginPage.usuario.IdTrabajador, 1, LoginPage.usuario.Token);

            if (responseProductos.StatusCode == HttpStatusCode.OK)
            {
                string strProductos = responseProductos.Content.ReadAsStringAsync().Result;
                // Sorting by worker name makes equal names consecutive. The button loop relies on
                // this to create exactly one button per worker.
                datos = WAPPVentasTicketModel.FromJson(strProductos).OrderBy(x => x.NombreTrabajador).ToList(); ;
                int filaDatos = 0;
                foreach (WAPPVentasTicketModel venta in datos)
                {
                    #region stack botones

                    // Because _empleado was reset to an empty string, the first row always gets a
                    // button. After that, a new button appears only when the name changes, so
                    // worker names A, A, B give two buttons.
                    if (_empleado != venta.NombreTrabajador)
                    {
                        Button btn = new Button() { Text = venta.NombreTrabajador, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca") };
                        btn.Clicked += OnButtonClicked;
                        StackBotones.Children.Add(btn);
                        _empleado = venta.NombreTrabajador;
                    }

                    #endregion

                    // Lines are merged by ticket across the whole list, not only within one
                    // worker. Each line joins the first record created for its ticket number.
                    var datosVenta = datosVentas.FirstOrDefault(e => e.ticket == venta.Ticket);
                    if (datosVenta == null)
                    {

                        datosVenta = new Item();
                        // index is the record's position in datosVentas, counted by filaDatos only
                        // when a new ticket record is created.
                        datosVenta.index = filaDatos;
                        datosVenta.cliente = venta.Cliente;
                        datosVenta.ticket = venta.Ticket;
                        datosVenta.impresionAlbaranPrecio = venta.ImpresionPrecioAlbaran;
                        datosVenta.empleado = venta.NombreTrabajador;
                        datosVenta.Hora = venta.Hora;

                        // Maps the note state to its label: 1 is collected, 2 is a voucher, and
                        // any other value is pending. The padding keeps the labels roughly aligned
                        // before the time is added.
                        if (venta.IdEstadoAlbaran == 1)
                            datosVenta.tipoAlbaran = "Cobrado";
                        else if (venta.IdEstadoAlbaran == 2)
                            datosVenta.tipoAlbaran = "Vale   ";
                        else
                            datosVenta.tipoAlbaran = "Pdte. cobro";

                        // The time is appended after three spaces. For example, state 2 at 09:30
                        // gives "Vale" plus six spaces and "09:30:00".
                        if (datosVenta.Hora != null)
                            datosVenta.tipoAlbaran += "   " + datosVenta.Hora.ToString();

                        datosVenta.ventas = new List<ItemVenta>();
                        datosVentas.Add(datosVenta);
                        filaDatos++;
                    }
                    string precioVenta = "";
                    // Convert.ToBoolean treats a null flag as false. Only a flag that is true
                    // hides the amount and shows "--"; otherwise the line total is shown.
                    if (Convert.ToBoolean(venta.ImpresionPrecioAlbaran))
                    {
                        if (venta.ImpresionPrecioAlbaran.Value == true)
                        {
                            precioVenta = "--";
                        }
                        else
                            precioVenta = venta.TotalLinea.ToString();
                    }
                    else
                        precioVenta = venta.TotalLinea.ToString();

                    // Each sale line becomes one row of its ticket. The quantity and total are
                    // stored as display strings.
                    datosVenta.ventas.Add(new ItemVenta()
                    {
                        Id = venta.Id,
                        VentaProducto = venta.Producto,
                        VentaCantidad = venta.Cantidad.ToString(),
                        VentaTotal = precioVenta
                    });
                }
            }
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            // Clears the previous worker's view, then rebuilds it from datosVentas. The button
            // text is the worker name used as the filter key.
            Ventas.Children.Clear();
            var boton = sender as Button;

            datosVentasFiltrado = datosVentas.Where(x => x.empleado == boton.Text).ToList();

            int fila = 0;
            int filaDatosVentas = 0;

            foreach (Item item in datosVentasFiltrado)
            {
                StackLayout datosEncabezado = new StackLayout() { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White };
                // Header row with three columns: ticket number (100 wide), customer (fills the
                // rest) and state with time (100 wide).
                Grid gridEncabezado = new Grid()
                {
                    RowDefinitions =
                    {
                        new RowDefinition()
                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = new GridLength(100.0)},
                        new ColumnDefinition() {},
                        new ColumnDefinition() { Width = new GridLength(100.0) }
                    }
                };

                Label numAlbaran = new Label()
                {
                    Text = item.ticket,
                    BackgroundColor = Color.White,
                    TextColor = Color.FromHex("#1f8aca"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0, 0, 0)
                };

                Label cliente = new Label()
                {
                    Text = item.cliente,
                    BackgroundColor = Color.White,
                    TextColor = Color.FromHex("#1f8aca"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 10, 0)
                };

                Label tipoAlbaran = new Label()
                {
                    Text = item.tipoAlbaran,
                    BackgroundColor = Color.White,
                    TextColor = Color.FromHex("#1f8aca"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };

                gridEncabezado.BackgroundColor = Color.White;
                gridEncabezado.Children.Add(numAlbaran, 0, 0);
                gridEncabezado.Children.Add(cliente, 1, 0);
                gridEncabezado.Children.Add(tipoAlbaran, 2, 0);
                Ventas.Children.Add(gridEncabezado);

                // filaDatosVentas advances once per outer iteration. Indexing the filtered list
                // with it therefore yields the same record as item.
                foreach (ItemVenta av in datosVentasFiltrado[filaDatosVentas].ventas)
                {
                    StackLayout datosVenta = new StackLayout() { Orientation = StackOrientation.Horizontal };
                    datosVenta.BackgroundColor = Color.FromHex("#1f8aca");

                    // Line row with three columns: product (fills the space), quantity (40 wide)
                    // and total (60 wide).
                    Grid gridDatos = new Grid()
                    {
                        RowDefinitions =
                        {
                            new RowDefinition()
                        },

                        ColumnDefinitions =
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition() { Width = new GridLength(40.0)},
                            new ColumnDefinition() { Width = new GridLength(60.0) }
                        }
                    };

                    Label producto = new Label()
                    {
                        Text = av.VentaProducto,
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0)
                    };

                    Label cantidad = new Label()
                    {
                        Text = av.VentaCantidad,
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0)
                    };

                    Label total = new Label()
                    {
                        Text = av.VentaTotal,
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0)
                    };

                    gridDatos.BackgroundColor = Color.FromHex("#1f8aca");
                    gridDatos.Children.Add(producto, 0, 0);
                    gridDatos.Children.Add(cantidad, 1, 0);
                    gridDatos.Children.Add(total, 2, 0);

                    Ventas.Children.Add(gridDatos);

                    fila++;
                }

                // An empty white horizontal StackLayout is added after each ticket's lines, before
                // the next ticket's header.
                Ventas.Children.Add(datosEncabezado);
                filaDatosVentas++;
            }
        }

        private void BtnFinger_Clicked(object sender, EventArgs e)
        {
            // Fetches again only when the picked date differs from the last search. Pressing the
            // button twice on the same date keeps the loaded data and the worker buttons.
            if (EntryFecha.Date != fechaBusqueda)
            {
                fechaBusqueda = EntryFecha.Date;
                refreshPage();
            }
        }

        /// <summary>
        /// Holds one ticket built by refreshPage: its number, customer, worker, state label, time
        /// and price-printing flag, plus its sale lines in ventas. OnButtonClicked filters these
        /// records by empleado and draws a header from ticket, cliente and tipoAlbaran.
        /// </summary>
        public class Item
        {
            public int index { get; set; }
            public string ticket { get; set; }
            public string cliente { get; set; }
            public string tipoAlbaran { get; set; }
            public string empleado { get; set; }
            public bool? impresionAlbaranPrecio { get; set; }
            public TimeSpan? Hora { get; set; }

            public List<ItemVenta> ventas { get; set; }
        }

        /// <summary>
        /// Holds one display row of a ticket. Quantity and total are kept as ready-made strings,
        /// and the total is "--" when the ticket hides prices.
        /// </summary>
        public class ItemVenta
        {
            public int Id { get; set; }
            public string VentaProducto { get; set; }
            public string VentaCantidad { get; set; }
            public string VentaTotal { get; set; }
        }
    }
}
