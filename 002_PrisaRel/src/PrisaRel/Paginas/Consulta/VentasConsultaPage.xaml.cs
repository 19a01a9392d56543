/*
 * Shows one day's sales tickets for the logged-in worker in a carousel, one card per ticket, plus
 * totals split by delivery-note state. A date button calls refreshPage, which fetches the sale
 * lines synchronously, groups them into Item objects by ticket, adds up the totals and rebinds the
 * carousel. OnAppearing checks the session token on every visit and returns to the login page if
 * it is no longer valid. BtnVer opens a detail page for the ticket the carousel is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaRelWAPPVentasTicket;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using System.Net.Http;
using PrisaRel.Api;
using PrisaRel.Paginas.Clientes;
using PrisaRel.Paginas.Devolucion;

namespace PrisaRel.Paginas.Consulta
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VntasConsultasPage : ContentPage
    {
        /// <summary>
        /// Holds one Item per distinct ticket, in the order each ticket first appears. It stays
        /// null until the first search, which BtnVer_Clicked checks for.
        /// </summary>
        private List<Item> datosVentas;
        /// <summary>
        /// These four totals are reset to zero at the start of each successful refresh. Each sale
        /// line is added to _total and to exactly one of the other three.
        /// </summary>
        private double _total = 0.0;
        private double _totalVale = 0.0;
        private double _totalPendiente = 0.0;
        private double _totalCobrado = 0.0;

        /// <summary>
        /// Starts as default(DateTime), so the first search with any real picked date differs from
        /// it and loads data.
        /// </summary>
        private DateTime fechaBusqueda;

        List<WAPPVentasTicketModel> datos = new List<WAPPVentasTicketModel>();

        public VntasConsultasPage()
        {
            InitializeComponent();

            // LoginPage.usuario must already be set when this page is built, or these reads fail.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If the token is invalid, the user is cleared and MainPage is replaced, which drops
            // the whole navigation stack.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token)) // no válido
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // renovamos token cada vez q navegamos entre páginas
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void refreshPage()
        {
            // The list is replaced before the request. On a non-OK status the carousel is rebound
            // to an empty list, but the total labels keep their previous values.
            datosVentas = new List<Item>();

            HttpResponseMessage respuestaPeticionVentasConsulta = Api.PeticionClientesVentasTicket.getListaVentasConsultaTicket(fechaBusqueda, LoginPage.usuario.IdTrabajador, 0, LoginPage.usuario.Token);
            if (respuestaPeticionVentasConsulta.StatusCode == HttpStatusCode.OK)
            {
                // recogemos respuesta
                string contenido = respuestaPeticionVentasConsulta.Content.ReadAsStringAsync().Result;
                // hay que deserializar y formar una colección para mostrar los resultados
                datos = WAPPVentasTicketModel.FromJson(contenido).ToList();

                int index = 0;
                _total = 0.0;
                _totalVale = 0.0;
                _totalPendiente = 0.0;
                _totalCobrado = 0.0;
                foreach (WAPPVentasTicketModel venta in datos)
                {
                    // Lines with the same ticket share one Item, so the card's state label comes
                    // from that ticket's first line. For example, lines A/state 1/10, A/state 1/5
                    // and B/state 2/3 give two items: A totals 15 and B totals 3. That makes
                    // _totalCobrado 15, _totalVale 3 and _total 18.
                    Item item = datosVentas.FirstOrDefault(e => e.ticket == venta.Ticket);
                    if (item == null)
                    {
                        item = new Item();
                        item.index = index;
                        item.cliente = venta.Cliente;
                        item.ticket = venta.Ticket;
                        item.idAccion = venta.IdAccion;
                        item.idCliente = venta.IdCliente;

                        item.ventas = new List<ItemVenta>();
                        // State 1 maps to "Cobrado", state 2 to "Vale" and any other value to
                        // "Pendiente cobro". The totals below use the same mapping.
                        if (venta.IdEstadoAlbaran == 1)
                        {
                            item.tipoAlbaran = "Cobrado";
                        }
                        else if (venta.IdEstadoAlbaran == 2)
                        {
                            item.tipoAlbaran = "Vale";
                        }
                        else
                        {
                            item.tipoAlbaran = "Pendiente cobro";
                        }
                        item.total = 0.0;
                        datosVentas.Add(item);
                        index += 1;
                    }
                    if (venta.IdEstadoAlbaran == 1)
                    {
                        _totalCobrado += venta.TotalLinea;
                    }
                    else if (venta.IdEstadoAlbaran == 2)
                    {
                        _totalVale += venta.TotalLinea;
                    }
                    else
                    {
                        _totalPendiente += venta.TotalLinea;
                    }
                    _total += venta.TotalLinea;

                    // Every line is added to the ticket total, including lines whose price is
                    // hidden.
                    item.total = venta.TotalLinea + item.total;

                    string totalPorLinea = "";
                    string precioPorProducto = "";
                    // When ImpresionPrecioAlbaran is true, the line shows "--" for both price and
                    // line total instead of numbers.
                    if (Convert.ToBoolean(venta.ImpresionPrecioAlbaran) == true)
                    {
                        if (venta.ImpresionPrecioAlbaran == true)
                        {
                            //quitar los totales de las lineas y del total del ticket
                            totalPorLinea = "--";
                            precioPorProducto = "--";
                        }
                        else
                        {
                            totalPorLinea = venta.TotalLinea.ToString();
                            precioPorProducto = venta.PrecioCompraUnidad.ToString();
                        }
                    }
                    else
                    {
                        totalPorLinea = venta.TotalLinea.ToString();
                        precioPorProducto = venta.PrecioCompraUnidad.ToString();
                    }

                    item.ventas.Add(new ItemVenta()
                    {
                        Id = venta.Id,
                        VentaProducto = venta.Producto,
                        VentaPrecio = precioPorProducto,
                        VentaCantidad = venta.Cantidad.ToString(),
                        VentaTotal = totalPorLinea
                    });
                    // After any line whose flag is true, the ticket total goes back to zero. The
                    // ticket total therefore ends as the sum of the lines after the last flagged
                    // one, while the grand totals still include every line.
                    if (Convert.ToBoolean(venta.ImpresionPrecioAlbaran) == true)
                    {
                        if (venta.ImpresionPrecioAlbaran == true)
                        {
                            item.total = 0.0;
                        }
                    }
                }

                for (int i = 0; i < datosVentas.Count; i++)
                {
                    // Builds a 1-based position label, for example "2 de 3" for the second of
                    // three tickets.
                    datosVentas[i].nticket = (i + 1).ToString() + " de " + datosVentas.Count().ToString();
                }
                // Amounts use the current culture's default double formatting with a euro sign
                // appended.
                lblTotal.Text = _total.ToString() + "€";
                lblTotalPendiente.Text = _totalPendiente.ToString() + "€";
                lblTotalVale.Text = _totalVale.ToString() + "€";
                lblTotalCobrado.Text = _totalCobrado.ToString() + "€";
            }

            // Clearing ItemsSource first makes the carousel let go of its old items before it
            // binds the new list.
            carouselConductores.ItemsSource = null;
            carouselConductores.ItemsSource = datosVentas;
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
        }

        void BtnFinger_Clicked(System.Object sender, System.EventArgs e)
        {
            // The search only reruns when the picked date differs from the last one searched.
            // Pressing again with the same date does not reload.
            if (EntryFecha.Date != fechaBusqueda)
            {
                fechaBusqueda = EntryFecha.Date;
                refreshPage();
            }
        }

        void BtnVer_Clicked(System.Object sender, System.EventArgs e)
        {
            // Nothing happens when no search has run yet or the carousel position is outside the
            // list.
            if (datosVentas == null || carouselConductores.Position < 0 || carouselConductores.Position >= datosVentas.Count)
            {
                return;
            }
            Item item = datosVentas[carouselConductores.Position];
            // idAccion 6 opens DevolucionPage and any other value opens ClientePage. In both cases
            // the call passes the ticket's client id and ticket, and the push is not awaited.
            if (item.idAccion == 6)
            {
                Navigation.PushAsync(new DevolucionPage(item.idCliente, null, item.ticket));
            }
            else
            {
                Navigation.PushAsync(new ClientePage(item.idCliente, null, item.ticket));
            }
        }
    }
}
