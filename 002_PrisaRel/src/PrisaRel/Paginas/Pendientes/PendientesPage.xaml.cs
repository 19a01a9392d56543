/*
 * Shows one client's pending delivery notes in a carousel and lets the worker mark the selected
 * note as collected, print it or open it. refreshPage fetches the pending lines for idCliente and
 * groups them by ticket into Item entries. It also sums sale and return totals into the decimal
 * fields and their labels. BtnCobrar_Clicked reports the collection to the API, flips the item's
 * estado, moves its total out of the pending sums and offers printing. btnImprimir_Clicked prints
 * notes already collected. Both build a ClienteVentaConsultaModel for imprimir, with tipo 1 for
 * returns and 0 for sales, and select the note by carousel Position.
 */
using PrisaRel.Api;
using PrisaRel.Clases;
using PrisaRelAccionesTrabajador;
using PrisaRelClientes;
using PrisaRelWAPPPendientes;
using PrisaRelWAPPVentasTicket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PendientesPage : ContentPage
	{
        /// <summary>
        /// Delivery notes grouped by ticket, in order of first appearance in the response. This
        /// same list is the carousel's ItemsSource, so carouselConductores.Position indexes it
        /// directly in every button handler.
        /// </summary>
        private List<Item> datosPendientes;
        /// <summary>
        /// Sum of TotalLinea over non-return lines still pending. BtnCobrar_Clicked lowers it by a
        /// note's total when that note is collected.
        /// </summary>
        private decimal _lblTotalPendiente;
        /// <summary>
        /// Collected sale total. refreshPage resets it to zero and BtnCobrar_Clicked raises it.
        /// </summary>
        private decimal _lblTotalCobrado;
        /// <summary>
        /// Sum of TotalLinea over return lines (IdAccion 6) still pending.
        /// </summary>
        private decimal _lblTotalPendienteDevolucion;
        /// <summary>
        /// Collected return total. refreshPage resets it to zero and BtnCobrar_Clicked raises it.
        /// </summary>
        private decimal _lblTotalDevuelto;
        private decimal _lblTotalEstadoActual;
        private DateTime fechaBusqueda;
        /// <summary>
        /// Client whose pending notes are requested. It must be set before refreshPage runs,
        /// because the request uses it.
        /// </summary>
        int idCliente;
        /// <summary>
        /// Raw rows from the last OK response, one per line, so one ticket can appear several
        /// times.
        /// </summary>
        private List<WAPPPendientesModel> datos = new List<WAPPPendientesModel>();
        
        public PendientesPage ( int _idCliente )
		{
			// The item template is set before refreshPage assigns ItemsSource, and idCliente is
			// stored before the request that needs it. The header labels read LoginPage.usuario,
			// so a logged-in user must exist when the page is built.
			InitializeComponent ();
            carouselConductores.ItemTemplate = new DataTemplate(CrearPlantillaPendiente);
            idCliente = _idCliente;
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // The data loads here, in the constructor, so it runs before the first OnAppearing
            // token check.
            refreshPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance. An inactive token clears the user and replaces MainPage
            // with a fresh NavigationPage on the login page, dropping the whole navigation stack.
            // Otherwise the stored token is swapped for the refreshed one.
            if (TokenHandler.tokenActivo(LoginPage.usuario.Token) == false)
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void refreshPage()
        {
            // The list is rebuilt from scratch, so any estado changed locally by BtnCobrar_Clicked
            // goes back to "No cobrado" on reload.
            datosPendientes = new List<Item>();
            var respons = PeticionPendientes.getListaPendientesClientes(idCliente, LoginPage.usuario.Token);
            // On a non-OK status, the carousel gets the empty list and the total labels keep their
            // previous text.
            if (respons.StatusCode == HttpStatusCode.OK)
            {
                // Waits for the body through Result before parsing it.
                string resultado = respons.Content.ReadAsStringAsync().Result;
                datos = WAPPPendientesModel.FromJson(resultado).ToList();
                // Position the next new Item will take in datosPendientes.
                int index = 0;
                // Totals are zeroed so repeated calls recompute them instead of adding to old
                // sums.
                _lblTotalPendiente = 0;
                _lblTotalCobrado = 0;
                _lblTotalPendienteDevolucion = 0;
                _lblTotalDevuelto = 0;
                _lblTotalEstadoActual = 0;
                foreach (var venta in datos)
                {
                    //buscamos si ya esta añadido en la lista el albarán para no repetirlo
                    var item = datosPendientes.FirstOrDefault(e => e.ticket == venta.Ticket);
                    //si no esta en lista
                    if (item == null)
                    {
                        // Created only the first time a ticket is seen. Later lines of the same
                        // ticket reuse this item and append to its ventas.
                        item = new Item();
                        item.index = index;
                        item.cliente = venta.Cliente;
                        item.ticket = venta.Ticket;
                        item.idAccion = venta.IdAccion;
                        item.idCliente = venta.IdCliente;
                        item.ventas = new List<ItemVenta>();
                        item.fecha = venta.Fecha;
                        // The handlers compare estado against these exact literals, so "No
                        // cobrado" and "Cobrado" must stay spelled alike everywhere.
                        item.estado = "No cobrado";
                        // Starts at zero and grows with each line of the ticket. For example, sale
                        // lines of 10 and 5 on one ticket give a total of 15.
                        item.total = 0;
                        //añadimos a la lista el albaran con sus líneas
                        datosPendientes.Add(item);
                        index++;
                    }                         
                    //se añade en el tipo de operación, venta o devolución
                    if (venta.IdAccion == 6)
                    {
                        // Action 6 counts as a return. tipoOperacion is written on every line, so
                        // a ticket ends with the value set by its last line.
                        _lblTotalPendienteDevolucion = venta.TotalLinea + _lblTotalPendienteDevolucion;                      
                        item.tipoOperacion = "DEVOLUCION";
                    } else
                    {
                        _lblTotalPendiente = venta.TotalLinea + _lblTotalPendiente;                       
                        item.tipoOperacion = "VENTA";
                    }
                        
                    // Per-ticket sum, used later when collecting. For rows T1 sale 10, T1 sale 5
                    // and T2 return 3, the items are T1 with total 15 and T2 with total 3. The
                    // pending sums are then 15 for sales and 3 for returns.
                    item.total = venta.TotalLinea + item.total;
                    //añadimos la linea de venta
                    item.ventas.Add(new ItemVenta { Id = venta.Id, VentaProducto = venta.Producto, VentaPrecio = venta.PrecioCompraUnidad.ToString(), VentaCantidad = venta.Cantidad.ToString(), VentaTotal = venta.TotalLinea.ToString() });
                }
                //recorremos la lista de albaranes para añadirle al titulo el numero del ticket en la lista y el total de albaranes
                for (int i = 0; i < datosPendientes.Count; i++)
                {
                    // Builds the carousel title counter. With three notes the titles read "1 de
                    // 3", "2 de 3" and "3 de 3".
                    datosPendientes[i].nticket = (i + 1).ToString() + " de " + datosPendientes.Count().ToString();
                }
                //se muestra el total de venta y devolucion
                lblTotalPendiente.Text = _lblTotalPendiente.ToString() + "€";
                lblTotalPendienteDevolucion.Text = _lblTotalPendienteDevolucion.ToString() + "€";
                // Current balance is pending sales minus pending returns. In the example above, 15
                // - 3 gives "12€". ToString uses the current culture.
                lblTotalEstadoActual.Text = (_lblTotalPendiente - _lblTotalPendienteDevolucion).ToString() + "€";
                
            }
            //reiniciamos el origen de datos del carrusel
            carouselConductores.ItemsSource = null;
            // Nulling ItemsSource first makes the carousel rebind even though the same list
            // instance is assigned again.
            carouselConductores.ItemsSource = datosPendientes;
        }

        private async void BtnCobrar_Clicked(object sender, EventArgs e)
        {
            // Takes the note under the carousel's current position, so the list must hold at least
            // one item.
            var itemAlbaran = datosPendientes[carouselConductores.Position];
            //si está en no cobrado
            if (itemAlbaran.estado == "No cobrado")
            {   //llamada a la api para marcar como cobrada la venta 
                // Sends the worker id, the date part of the work date, the ticket, the client id
                // and the token.
                var response = PeticionPendientes.actualizarPendiente(LoginPage.usuario.IdTrabajador,LoginPage.usuario.FechaTrabajo.Date,itemAlbaran.ticket,itemAlbaran.idCliente,LoginPage.usuario.Token);
                // Only an OK response changes local state. Any other status leaves the note as "No
                // cobrado".
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    //actualizamos el estado del albarán en la lista
                    datosPendientes[carouselConductores.Position].estado = "Cobrado";
                    ClienteVentaConsulta.ClienteVentaConsultaModel datosImp;
                    //se comprueba si es una devolucion para restar la cantidad antes de su actualización
                    if (datosPendientes[carouselConductores.Position].idAccion == 6)
                    {
                        // Takes the note's total out of pending returns. Math.Abs shows a result
                        // below zero as its magnitude, and 3 - 3 gives 0.
                        _lblTotalPendienteDevolucion = Math.Abs(_lblTotalPendienteDevolucion - itemAlbaran.total);
                        // The same amount is added to returned.
                        _lblTotalDevuelto = _lblTotalDevuelto + itemAlbaran.total;

                        lblTotalPendienteDevolucion.Text = _lblTotalPendienteDevolucion.ToString() + "€";
                        lblTotalDevuelto.Text = _lblTotalDevuelto.ToString() + "€";

                        //rellenamos la clase para imprimir el albaran, este caso devolución
                        datosImp = new ClienteVentaConsulta.ClienteVentaConsultaModel();
                        // Builds the print model from the item. The line values are stored as
                        // strings from refreshPage, so they are parsed back with Convert under the
                        // current culture.
                        ClientesModel c = new ClientesModel();
                        AccionesTrabajadorModel a = new AccionesTrabajadorModel();
                        datosImp.Ticket = itemAlbaran.ticket;
                        c.Nombre = itemAlbaran.cliente;
                        datosImp.cliente = c;
                        a.Descripcion = "Devolucion";
                        datosImp.accion = a;
                        datosImp.clientesVentas = new List<WAPPVentasTicketModel>();
                        for (int i = 0; i < itemAlbaran.ventas.Count; i++)
                        {
                            WAPPVentasTicketModel v = new WAPPVentasTicketModel();
                            v.Cantidad = Convert.ToInt32(itemAlbaran.ventas[i].VentaCantidad);
                            v.ConceptoProducto = itemAlbaran.ventas[i].VentaProducto;
                            v.PrecioCompraUnidad = Convert.ToDouble(itemAlbaran.ventas[i].VentaPrecio);
                            v.TotalLinea = Convert.ToDouble(itemAlbaran.ventas[i].VentaTotal);
                            datosImp.clientesVentas.Add(v);
                        }
                        //consultamos para imprimir
                        var impr = await DisplayAlert("Informacion", "¿Desea imprimir el albarán?", "Si", "No");
                        // Printing is optional and happens after the collection has already been
                        // recorded.
                        if (impr)
                        {
                            // tipo 1 selects the return print in imprimir.
                            imprimir(datosImp, 1);
                        }
                    } else
                    {
                        // Sale branch: the same move from pending to collected, applied to the
                        // sale totals.
                        _lblTotalPendiente = Math.Abs(_lblTotalPendiente - itemAlbaran.total);
                        _lblTotalCobrado = _lblTotalCobrado + itemAlbaran.total;

                        lblTotalPendiente.Text = _lblTotalPendiente.ToString() + "€";
                        lblTotalCobrado.Text = _lblTotalCobrado.ToString() + "€";

                        //rellenamos la clase para imprimir el albaran, este caso venta
                        datosImp = new ClienteVentaConsulta.ClienteVentaConsultaModel();
                        ClientesModel c = new ClientesModel();
                        AccionesTrabajadorModel a = new AccionesTrabajadorModel();
                        datosImp.Ticket = itemAlbaran.ticket;
                        c.Nombre = itemAlbaran.cliente;
                        datosImp.cliente = c;
                        a.Descripcion = "Venta";
                        datosImp.accion = a;

                        datosImp.clientesVentas = new List<WAPPVentasTicketModel>();
                        for (int i = 0; i < itemAlbaran.ventas.Count; i++)
                        {
                            WAPPVentasTicketModel v = new WAPPVentasTicketModel();
                            v.Cantidad = Convert.ToInt32(itemAlbaran.ventas[i].VentaCantidad);
                            v.ConceptoProducto = itemAlbaran.ventas[i].VentaProducto;
                            v.PrecioCompraUnidad = Convert.ToDouble(itemAlbaran.ventas[i].VentaPrecio);
                            v.TotalLinea = Convert.ToDouble(itemAlbaran.ventas[i].VentaTotal);
                            datosImp.clientesVentas.Add(v);
                        }
                        var impr = await DisplayAlert("Informacion", "¿Desea imprimir el albarán?", "Si", "No");
                        if (impr)
                        {
                            // tipo 0 selects the sale print.
                            imprimir(datosImp, 0);
                        }
                    }
                    // The balance is recomputed from both pending sums after either branch has
                    // changed one of them.
                    lblTotalEstadoActual.Text = (_lblTotalPendiente - _lblTotalPendienteDevolucion).ToString() + "€";
                    //reiniciamos el origen de datos del carrusel para que refleje los cambios
                    carouselConductores.ItemsSource = null;
                    // Rebinding makes the carousel show the new estado of the note.
                    carouselConductores.ItemsSource = datosPendientes;
                }
                else
                {
                    DisplayAlert("ERROR", "No se ha podido cobrar el albarán.", "Ok");
                }
            }
            else
            {
                // Reached when estado is anything but "No cobrado", so a note cannot be collected
                // twice in one load.
                DisplayAlert("ERROR", "El albarán ha sido cobrado.", "Ok");
            }
        }

        private async void btnImprimir_Clicked(object sender, EventArgs e)
        {
            // Same position lookup as BtnCobrar_Clicked, with the same need for a non-empty list.
            var itemAlbaran = datosPendientes[carouselConductores.Position];
            // Printing is refused until the note has been marked collected on this page.
            if (itemAlbaran.estado == "No cobrado")
            {
                DisplayAlert("Error", "El albarán no está cobrado.\nMarquelo como cobrado para\npoder imprimir", "Ok");
            }
            else
            {
                // Builds the same model as the collect handler, without touching any totals.
                ClienteVentaConsulta.ClienteVentaConsultaModel datosImp;
                //se comprueba si es una devolucion
                if (datosPendientes[carouselConductores.Position].idAccion == 6)
                {
                    //rellenamos la clase para imprimir el albaran, este caso devolución
                    datosImp = new ClienteVentaConsulta.ClienteVentaConsultaModel();
                    ClientesModel c = new ClientesModel();
                    AccionesTrabajadorModel a = new AccionesTrabajadorModel();
                    datosImp.Ticket = itemAlbaran.ticket;
                    c.Nombre = itemAlbaran.cliente;
                    datosImp.cliente = c;
                    a.Descripcion = "Devolucion";
                    datosImp.accion = a;
                    datosImp.clientesVentas = new List<WAPPVentasTicketModel>();
                    for (int i = 0; i < itemAlbaran.ventas.Count; i++)
                    {
                        WAPPVentasTicketModel v = new WAPPVentasTicketModel();
                        v.Cantidad = Convert.ToInt32(itemAlbaran.ventas[i].VentaCantidad);
                        v.ConceptoProducto = itemAlbaran.ventas[i].VentaProducto;
                        v.PrecioCompraUnidad = Convert.ToDouble(itemAlbaran.ventas[i].VentaPrecio);
                        v.TotalLinea = Convert.ToDouble(itemAlbaran.ventas[i].VentaTotal);
                        datosImp.clientesVentas.Add(v);
                    }
                    //consultamos para imprimir
                    var impr = await DisplayAlert("Informacion", "¿Desea imprimir el albarán?", "Si", "No");
                    if (impr)
                    {
                        // Return print.
                        imprimir(datosImp, 1);
                    }
                }
                else
                {
                    //rellenamos la clase para imprimir el albaran, este caso venta
                    datosImp = new ClienteVentaConsulta.ClienteVentaConsultaModel();
                    ClientesModel c = new ClientesModel();
                    AccionesTrabajadorModel a = new AccionesTrabajadorModel();
                    datosImp.Ticket = itemAlbaran.ticket;
                    c.Nombre = itemAlbaran.cliente;
                    datosImp.cliente = c;
                    a.Descripcion = "Venta";
                    datosImp.accion = a;

                    datosImp.clientesVentas = new List<WAPPVentasTicketModel>();
                    for (int i = 0; i < itemAlbaran.ventas.Count; i++)
                    {
                        WAPPVentasTicketModel v = new WAPPVentasTicketModel();
                        v.Cantidad = Convert.ToInt32(itemAlbaran.ventas[i].VentaCantidad);
                        v.ConceptoProducto = itemAlbaran.ventas[i].VentaProducto;
                        v.PrecioCompraUnidad = Convert.ToDouble(itemAlbaran.ventas[i].VentaPrecio);
                        v.TotalLinea = Convert.ToDouble(itemAlbaran.ventas[i].VentaTotal);
                        datosImp.clientesVentas.Add(v);
                    }
                    var impr = await DisplayAlert("Informacion", "¿Desea imprimir el albarán?", "Si", "No");
                    if (impr)
                    {
                        // Sale print.
                        imprimir(datosImp, 0);
                    }
                }
            }
        }

        //para imprimir el albaran del cliente, con el tipo puedo poner que tipo de operacion ya que se comparte esta funcion
        private async void imprimir(ClienteVentaConsulta.ClienteVentaConsultaModel datosImp,int tipo)
        {
            // The printer is read from SecureStorage under "Impresora". A missing or empty value
            // skips printing and offers the setup page instead.
            if (!String.IsNullOrEmpty(await SecureStorage.GetAsync("Impresora")))
            {
                // The total is rebuilt from the lines' TotalLinea doubles as a decimal, then
                // rounded to two places and formatted "0.00". For example, 4.5 + 3.25 prints as
                // "7.75".
                decimal total = 0;
                for (int i = 0; i < datosImp.clientesVentas.Count; i++)
                {
                    total = total + Convert.ToDecimal(datosImp.clientesVentas[i].TotalLinea);
                }
                try
                {
                    // 1 prints a collected return; any other value prints a collected sale.
                    if(tipo == 1)
                    {
                        IImpresion imp = new IImpresion();
                        var resultService6 = imp.imprimirDevolucionCobrada(datosImp, LoginPage.usuario.Nombre, Decimal.Round(total, 2).ToString("0.00"), true, LoginPage.usuario.FechaTrabajo);
                        // A result of 0 is treated as printer not connected. Any other result
                        // offers one reprint with the same data.
                        if (resultService6.Result == 0)
                        {
                            await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                        }
                        else
                        {
                            var impr = await DisplayAlert("Informacion", "¿Desea volver a imprimir el albarán?", "Si", "No");
                            if (impr)
                            {
                                // The reprint result is read but not checked.
                                var resultService5 = imp.imprimirDevolucionCobrada(datosImp, LoginPage.usuario.Nombre, Decimal.Round(total, 2).ToString("0.00"), true, LoginPage.usuario.FechaTrabajo).Result;
                            }
                        }
                    }
                    else
                    {
                        //albaran cobro venta
                        IImpresion imp = new IImpresion();
                        // Sale path, with the same connected check and single reprint offer as the
                        // return path.
                        var resultService6 = imp.imprimirTicketCobrada(datosImp, LoginPage.usuario.Nombre, Decimal.Round(total, 2).ToString("0.00"), true, LoginPage.usuario.FechaTrabajo);
                        if (resultService6.Result == 0)
                        {
                            await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                        }
                        else
                        {
                            var impr = await DisplayAlert("Informacion", "¿Desea volver a imprimir el albarán?", "Si", "No");
                            if (impr)
                            {
                                var resultService5 = imp.imprimirTicketCobrada(datosImp, LoginPage.usuario.Nombre, Decimal.Round(total, 2).ToString("0.00"), true, LoginPage.usuario.FechaTrabajo).Result;
                            }
                        }
                    }
                   

                }
                catch (Exception)
                {
                    // Any exception raised while printing ends in this one generic message, and no
                    // reprint is offered.
                    await DisplayAlert("Error", "No es posible imprimir el albarán", "Ok");
                }
            }
            else
            {
                var conf = await DisplayAlert("Informacion", "No hay impresoras definidas\n¿Desea configurarla ahora?", "Si", "No");
                if (conf)
                {
                    // Opens the Bluetooth configuration page. Nothing is printed afterwards, so
                    // the user has to press print again.
                    await Navigation.PushAsync(new Configuracion.Bluetooth());
                }
            }
        }

        private void BtnVer_Clicked(object sender, EventArgs e)
        {
            // Opens the selected note for detail. Returns go to DevolucionPage and everything else
            // goes to ClientePage, each with the client id, null and the ticket.
            var itemAlbaran = datosPendientes[carouselConductores.Position];
            //si es devolucion se envia a devolución para utilizar sus procesos
            if (itemAlbaran.idAccion == 6)
            {
                Navigation.PushAsync(new Devolucion.DevolucionPage(itemAlbaran.idCliente,null, itemAlbaran.ticket));
            }
            else
            {
                Navigation.PushAsync(new Clientes.ClientePage(itemAlbaran.idCliente,null, itemAlbaran.ticket) );
            }
        }

        
    }
}
