/*
 * Adds products to a client's delivery note in bulk, registers predefined orders and issues a
 * simplified invoice, all through HTTP calls to the API. insertaMasivo opens ProductosMasivosPage
 * with a zero-quantity copy of every product and waits on its TaskCompletionSource. The lines the
 * user gives a quantity go to insertaStockMasivo, which posts one stock movement per product under
 * a single ticket. generarPedidoPredefinido lets the user pick a predefined order in a popup and
 * asks the server to register it. btnFSimplificada_Clicked requests and prints the simplified
 * invoice of the current ticket. All of them share the page's ticket, items, accion and
 * modificable state and the static LoginPage.usuario session; an Unauthorized response clears that
 * session and swaps the main page for a new LoginPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PrisaRel.Api;
using PrisaRel.ClienteVentaConsulta;
using PrisaRel.Clases;
using PrisaRelPedidoClienteConsultaCabeceraDatosModel;
using PrisaRelPedidosRegistro;
using PrisaRelStock;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRelFacturaSimplificada;
using TalsaRix.Clases;
using TalsaRix.Paginas.Clientes;

namespace PrisaRel.Paginas.Clientes
{
    public partial class ClientePage : ContentPage
    {
        /// <summary>
        /// Static and typed on IPaginaAlbaran so any page implementing that interface can use it.
        /// It is async void, so callers cannot await it; the work continues after the bulk page
        /// returns its result.
        /// </summary>
        internal static async void insertaMasivo(IPaginaAlbaran pagina)
        {

            // A note that is not modifiable (already invoiced) is rejected before the bulk page
            // opens.
            if (pagina.modificable == false)
            {
                pagina.modificable = false;
                await pagina.DisplayAlert("Error", "El albarán está facturado.\nNo se puede eliminar", "Ok");
                return;
            }

            List<ItemProductoMasivo> lstProductosSeleccionados = new List<ItemProductoMasivo>();

            foreach (var item in pagina.itemsProductos)        //Recorremos los productos de todas las familias
            {
                // Each product starts at quantity 0, so the bulk page opens with every line blank
                // and the user fills in only what they want.
                ItemProductoMasivo aux = copiaMasivo(item, 0);

                lstProductosSeleccionados.Add(aux);
            }
            
            // Sorting by orden fixes the display order of the bulk page whatever the order of
            // itemsProductos.
            ProductosMasivosPage paginaMasivo = new ProductosMasivosPage(lstProductosSeleccionados.OrderBy(x => x.orden).ToList());
            await pagina.Navigation.PushAsync(paginaMasivo);
            // Execution resumes only when the bulk page sets the result of its
            // TaskCompletionSource; until then this method stays suspended here.
            List<ItemProductoMasivo> productosInsertados = await paginaMasivo.TaskCompletionSource.Task;

            if (productosInsertados != null)        //Si hay productos en la lista, significa que se han seleccionado productos para insertar 
            {
                if (productosInsertados !=null)
                {
                    // Only lines with a positive quantity are sent. For example, with quantities
                    // 0, 2 and 5 just the last two go on, and if all are 0 nothing is sent.
                    // insertaStockMasivo is not awaited, so this method ends before the inserts
                    // finish.
                    if (productosInsertados.Any(x => x.cantidad > 0))
                    {
                        insertaStockMasivo(pagina, productosInsertados.FindAll(p => p.cantidad > 0));

                    }
                }
                
                
            }
        }

        /// <summary>The product as a line of the bulk page, with <paramref name="cantidad"/> units.</summary>
        internal static ItemProductoMasivo copiaMasivo(ItemProducto item, int cantidad)
        {
            // Fields are copied one by one, so a field added to ItemProducto reaches the bulk line
            // only if it is also added here. Price, tax and surcharge values copied here are the
            // ones insertaStockMasivo later puts into each StockModel.
            return new ItemProductoMasivo 
            { 
                Id = item.Id,
                producto = item.producto,
                precio = item.precio,
                familia = item.familia,
                baseImponible = item.baseImponible,
                baseIva = item.baseIva,
                totalRecargo = item.totalRecargo,
                IVA = item.IVA,
                precioSinRecargo = item.precioSinRecargo,
                TipoRecargo = item.TipoRecargo,
                tipoIva = item.tipoIva,
                cantidad = cantidad,
                orden = item.orden
            };
        }


        /// <summary>
        /// Asks the server for the simplified invoice of the current ticket and prints it. It needs
        /// an existing ticket and a non-zero total.
        /// </summary>
        private async void btnFSimplificada_Clicked(object sender, EventArgs e)
        {
            
            // A ticket of "0" is treated as no ticket yet, so there is nothing to invoice.
            if (ticket == "0")
            {
                DisplayAlert("Error", "El albaran no esta completo", "Ok");
                return;

            }

            if (total == 0)
            {
                DisplayAlert("Error", "El albaran no puede tener importe 0 a facturar", "Ok");
                return;

            }


            // Answering "No" leaves the note and the page untouched.
            if (await DisplayAlert("Información", "¿Desea generar la factura simplificada?", "Si", "No"))
            {
                UserDialogs.Instance.ShowLoading("Espere...");
                try
                {
                    //transformamos en un objeto el albaran 
                    FSDatosModel albaran = new FSDatosModel();

                    // Only the ticket, client id and worker id are sent; the invoice lines come
                    // back from the server in the response.
                    albaran.ticket = ticket;

                    albaran.idCliente = cliente.Id;
                    albaran.idTrabajador = LoginPage.usuario.Id;



                    // The call returns the response itself rather than a Task, so the handler
                    // waits for the request while the loading dialog is shown.
                    HttpResponseMessage respuesta = PeticionClientesVentasTicket.generaFacturaSimplificada(albaran, LoginPage.usuario.Token);

                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {

                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");

                        LoginPage.usuario = null;
                        Application.Current.MainPage =
                            new NavigationPage(new LoginPage());


                    }
                    else if ((int)respuesta.StatusCode == 404)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No se ha podido generar la factura simplificada", "Ok");
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        UserDialogs.Instance.HideLoading();

                        FacturaSimplificadaModel _respuesta = 
                            FacturaSimplificadaModel.FromJson(respuesta.Content.ReadAsStringAsync().Result);

                        try
                        {
                            // The note is locked before printing, so it stays non-modifiable even
                            // if the printer is missing or printing fails.
                            modificable = false;
                            PrisaRel.Clases.IImpresion impresora = new PrisaRel.Clases.IImpresion();

                            // The print Task is waited on with Result; a return value of 0 is
                            // handled as the printer not being connected.
                            if (impresora.imprimirFacturaSimplificada(_respuesta, ventas, LoginPage.nif, LoginPage.razonSocial).Result == 0)
                            {
                                await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                            }

                        }
                        catch (Exception e1)
                        {


                        }

                        // Returning here skips the throw below, which would otherwise turn a
                        // successful invoice into the generic error.
                        return;
                    }

                    // Every status other than OK reaches this point, including Unauthorized and
                    // 404 after their own alerts, so the throw also sends them to the catch and
                    // its generic error alert.
                    UserDialogs.Instance.HideLoading();

                    throw new Exception();

                }
                catch (Exception e1)
                {
                    UserDialogs.Instance.HideLoading();

                    await DisplayAlert("Error", "Error al generar la factura simplificada", "Ok");
                }


            }
        }

        /// <summary>
        /// Posts one stock movement per selected product. Because it is static it reaches the
        /// page's controls through FindByName, so the page must define PickerMaterial,
        /// PickerFormaPago, PickerFormaPagoSinPrecio, PanelPrecio, ticketLabel and
        /// productosListView with these names and types.
        /// </summary>
        internal static async void insertaStockMasivo(IPaginaAlbaran pagina, List<ItemProductoMasivo> productoSeleccionado)
        {
            Picker PickerMaterial = (Picker)pagina.FindByName("PickerMaterial"), PickerFormaPago = (Picker)pagina.FindByName("PickerFormaPago"),
                PickerFormaPagoSinPrecio = (Picker)pagina.FindByName("PickerFormaPagoSinPrecio");
            StackLayout PanelPrecio = (StackLayout)pagina.FindByName("PanelPrecio");
            // Same lock as in insertaMasivo: an invoiced note cannot take new lines.
            if (pagina.modificable == false)
            {
                pagina.modificable = false;
                await pagina.DisplayAlert("Error", "El albarán está facturado.\nNo se puede modificar", "Ok");
                return;
            }
            UserDialogs.Instance.ShowLoading("Espere...");
            // Successful responses are counted in buenas and failed ones in malas. todas is set to
            // the number of products; only malas and todas are compared at the end.
            int buenas = 0;
            int malas = 0;
            int todas = 0;

            TimeSpan tiempoTranscurrido;
            // Elapsed time runs from the first line's date when the note already has lines,
            // otherwise from the working date minus two hours. For example, with a working date at
            // 08:00 and now 13:00, the start is 06:00 and the elapsed time is 7 hours.
            if (pagina.ticket == "0")
            {
                tiempoTranscurrido = DateTime.Now.Subtract(LoginPage.usuario.FechaTrabajo.AddHours(-2));
            }
            else if (pagina.items.Count == 0)
            {
                tiempoTranscurrido = DateTime.Now.Subtract(LoginPage.usuario.FechaTrabajo.AddHours(-2));
            }
            else
            {
                tiempoTranscurrido = DateTime.Now.Subtract(pagina.items[0].Fecha);

            }

            // When HorasComienzoVenta is non-zero, the only check is that the first line falls on
            // the same calendar day as the working date. The else branch runs only when
            // HorasComienzoVenta is 0, so there any positive elapsed time stops the sale.
            if (LoginPage.usuario.HorasComienzoVenta != 0 || LoginPage.usuario.HorasComienzoVenta != 0)
            {
                if (pagina.items.Count != 0)
                {
                    if (LoginPage.usuario.FechaTrabajo.Date != pagina.items[0].Fecha.Date)
                    {
                        UserDialogs.Instance.HideLoading();
                        await pagina.DisplayAlert("ERROR", "No es posible registrar la venta,\n ha execidido el plazo permitido.", "Cerrar");
                        return;
                    }
                }
            }
            else if (tiempoTranscurrido.TotalHours > LoginPage.usuario.HorasComienzoVenta)
            {
                UserDialogs.Instance.HideLoading();
                await pagina.DisplayAlert("ERROR", "No es posible registrar la venta,\n ha execidido el plazo permitido.", "Cerrar");

                return;
            }
            // The warehouse choice is required only while its picker is visible.
            if (PickerMaterial.IsVisible)
            {
                if (PickerMaterial.SelectedIndex == -1)
                {
                    UserDialogs.Instance.HideLoading();
                    await pagina.DisplayAlert("ERROR", "Seleccione el almacen.", "Cerrar");
                    return;
                }
            }

            try
            {


                HttpResponseMessage respuesta;


                // With no sales lines yet, a new ticket is requested first, so every product in
                // this batch is posted under that same ticket.
                if (pagina.ventas.clientesVentas.Count == 0)
                {
                    respuesta = PeticionClientesVentasTicket.getObtenerTicket(LoginPage.usuario.Token);

                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {

                        UserDialogs.Instance.HideLoading();
                        await pagina.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");

                        LoginPage.usuario = null;
                        Application.Current.MainPage =
                            new NavigationPage(new LoginPage());


                    }
                    else if ((int)respuesta.StatusCode == 404)
                    {
                        UserDialogs.Instance.HideLoading();
                        await pagina.DisplayAlert("Error", "No se ha podido eliminar el albarán\n Contacte con soporte informático.", "Ok");
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        pagina.ticket = await respuesta.Content.ReadAsStringAsync();
                        // The body arrives as a quoted JSON string, so the quote characters are
                        // stripped before the ticket is stored and shown.
                        pagina.ticket = pagina.ticket.Replace("\"", "");

                        ((Label)pagina.FindByName("ticketLabel")).Text = pagina.ticket;

                    }

                }
                Location location = null;

                try
                {
                    // The location is requested at best accuracy with a 10-second limit. Each kind
                    // of failure only shows its own alert; location stays null and execution goes
                    // on to the loop.
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)));
                }
                catch (FeatureNotSupportedException ex)
                {
                    UserDialogs.Instance.HideLoading();
                    await pagina.DisplayAlert("Error", "La ubicación no está soportada en este dispositivo.", "Cerrar");
                }
                catch (FeatureNotEnabledException ex)
                {
                    UserDialogs.Instance.HideLoading();
                    await pagina.DisplayAlert("Error", "La ubicación está desactivada. Actívala e inténtalo de nuevo.", "Cerrar");
                }
                catch (PermissionException ex)
                {
                    UserDialogs.Instance.HideLoading();
                    await pagina.DisplayAlert("Error", "No tienes permisos de ubicación.", "Cerrar");
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    await pagina.DisplayAlert("Error", "No se pudo obtener la ubicación: " + ex.Message, "Cerrar");
                }

                // todas holds the batch size so that "every product failed" can be detected after
                // the loop.
                todas = productoSeleccionado.Count;

                // Requests are sent one at a time, and each response, with any alert it raises, is
                // handled before the next product is posted.
                foreach (var producto in productoSeleccionado)
                {
                    StockModel apiStock = new StockModel();

                    apiStock.Cantidad = producto.cantidad;

                    apiStock.Fecha = LoginPage.usuario.FechaTrabajo;
                    apiStock.FechaAlta = DateTime.Now;
                    apiStock.FechaMovil = DateTime.Now;

                    apiStock.IdAccion = pagina.accion.IdAccion;
                    apiStock.IdFlujo = pagina.accion.IdFlujo;

                    // The warehouse is found by matching its Nombre to the picker's selected text.
                    // The result is used only for action 2.
                    PrisaRelWAPPAlmacen.WAPPAlmacenModel almacen = (LoginPage.almacenes.Find(x => x.Nombre.Equals(PickerMaterial.SelectedItem)));

                    // Action 2 takes stock from the chosen warehouse; every other action uses the
                    // user's own warehouse.
                    if (pagina.accion.IdAccion == 2)
                    {
                        apiStock.IdAlmacenOrigen = almacen.Id;
                    }
                    else
                    {
                        apiStock.IdAlmacenOrigen = LoginPage.usuario.IdAlmacen;
                    }

                    apiStock.IdAlmacen = null;
                    apiStock.IdCliente = pagina.cliente.Id;
                    // The picker read depends on which panel is visible. COBRADO maps to state 1
                    // and also records the collecting employee and time, VALE maps to 2, and
                    // anything else to 3. Upper-casing makes the match ignore letter case.
                    if (PanelPrecio.IsVisible)
                    {
                        if (PickerFormaPago.SelectedItem.ToString().ToUpper() == "COBRADO")
                        {
                            apiStock.IdEstadoAlbaran = 1;
                            apiStock.IdEmpleadoCobro = LoginPage.usuario.Id;
                            apiStock.FechaCobro = DateTime.Now;

                        }
                        else if (PickerFormaPago.SelectedItem.ToString().ToUpper() == "VALE")
                        {
                            apiStock.IdEstadoAlbaran = 2;
                        }
                        else
                        {
                            apiStock.IdEstadoAlbaran = 3;
                        }
                    }
                    else
                    {
                        if (PickerFormaPagoSinPrecio.SelectedItem.ToString().ToUpper() == "COBRADO")
                        {
                            apiStock.IdEstadoAlbaran = 1;
                            apiStock.IdEmpleadoCobro = LoginPage.usuario.Id;
                            apiStock.FechaCobro = DateTime.Now;

                        }
                        else if (PickerFormaPagoSinPrecio.SelectedItem.ToString().ToUpper() == "VALE")
                        {
                            apiStock.IdEstadoAlbaran = 2;
                        }
                        else
                        {
                            apiStock.IdEstadoAlbaran = 3;
                        }
                    }

                    apiStock.IdTrabajadorDescarga = LoginPage.usuario.IdTrabajador;
                    apiStock.PrecioCompraUnidad = producto.precio;
                    apiStock.IdProducto = producto.Id;
                    apiStock.Ticket = pagina.ticket;
                    apiStock.BaseImponible = producto.baseImponible;
                    apiStock.IdTipoIva = producto.tipoIva;

                    apiStock.RecargoEquivalencia = producto.TipoRecargo;
                    // For example, a price without surcharge of 2.50 and a quantity of 4 give
                    // 10.00.
                    apiStock.TotalLineaSinRecargo = producto.precioSinRecargo * apiStock.Cantidad;

                    // Action 9 sends a line total of 0. Other actions send quantity times unit
                    // price, for example 4 × 3.00 = 12.00.
                    if (pagina.accion.IdAccion == 9)
                    {
                        apiStock.TotalLinea = 0;
                    }
                    else
                    {
                        apiStock.TotalLinea = apiStock.Cantidad * apiStock.PrecioCompraUnidad;
                    }

                    // Coordinates are sent as text produced by ToString, which formats them with
                    // the current culture's decimal separator.
                    apiStock.Latitud = location.Latitude.ToString();
                    apiStock.Longitud = location.Longitude.ToString();


                    // One request per product; the status code decides whether it counts as a
                    // success or a failure.
                    respuesta = PeticionClientesVentasTicket.insertaStock(apiStock, LoginPage.usuario.Token);

                    if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {

                        UserDialogs.Instance.HideLoading();
                        await pagina.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");

                        LoginPage.usuario = null;
                        Application.Current.MainPage =
                            new NavigationPage(new LoginPage());


                    }
                    else if ((int)respuesta.StatusCode == 404)
                    {

                        UserDialogs.Instance.HideLoading();
                        String error = respuesta.Content.ReadAsStringAsync().Result;

                        await pagina.DisplayAlert("ERROR",
                            "No hay stock de " + producto.producto + " disponible en ese almacén", "OK");
                        malas++;
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // On OK, any non-empty body is treated as a message, and only the text
                        // before its first backslash is shown. For example, a body of
                        // "Aviso\detalle" shows "Aviso". The line still counts as a success.
                        string error = await respuesta.Content.ReadAsStringAsync();
                        string respuestaErrores = await respuesta.Content.ReadAsStringAsync();

                        var Name = "\\";
                        var producto2 = error.Split(Name.ElementAt(0));

                        if (!string.IsNullOrEmpty(error))
                        {
                            UserDialogs.Instance.HideLoading();
                            await pagina.DisplayAlert("ERROR en " + producto.producto, producto2[0], "OK");
                        }
                        buenas++;
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.Conflict)
                    {
                        UserDialogs.Instance.HideLoading();
                        String error = respuesta.Content.ReadAsStringAsync().Result;
                        await pagina.DisplayAlert("ERROR", error, "OK");
                        malas++;
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.PaymentRequired)  //Crédito del cliente superado
                    {
                        UserDialogs.Instance.HideLoading();
                        await pagina.DisplayAlert("Error", "El cliente ha superado el credito disponible.\nSi desea realizar la venta cambie\nel método de pago a COBRADO", "Ok");
                        // Like 404, this counts as a failure without stopping the loop.
                        malas++;
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        malas++;
                        // Any other status ends the loop: the remaining products are not sent, the
                        // ticket cleanup below is skipped, and the catch shows the generic error.
                        throw new Exception();
                    }
                }

                // The ticket is removed only when every product failed. For example, 3 failures
                // out of 3 delete it, while 2 out of 3 keep it with the one line that was
                // accepted.
                if (malas == todas && pagina.ticket != "0")
                {
                    eliminarTicket(pagina);
                }

                // inicializar reloads the page after the batch so it shows the lines the server
                // accepted.
                pagina.inicializar();
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                await pagina.DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");

            }
            finally
            {
                ((ListView)pagina.FindByName("productosListView")).SelectedItem = null;

                // Runs on every path, so the loading dialog is hidden and the list selection
                // cleared even after an error.
                UserDialogs.Instance.HideLoading();

            }

        }

        /// <summary>
        /// Registers a predefined order, chosen from the client's list, as a sale on the current
        /// ticket. The list is rebuilt from the server on each call.
        /// </summary>
        private async void generarPedidoPredefinido()
        {

            itemsPredefinidos = new List<ItemCabeceraPredefinido>();
            TimeSpan tiempoTranscurrido;

            // The same deadline rule as in insertaStockMasivo, applied to this page's own ticket
            // and lines.
            if (ticket == "0")
            {
                tiempoTranscurrido = DateTime.Now.Subtract(LoginPage.usuario.FechaTrabajo.AddHours(-2));
            }
            else if (items.Count == 0)
            {
                tiempoTranscurrido = DateTime.Now.Subtract(LoginPage.usuario.FechaTrabajo.AddHours(-2));
            }
            else
            {
                tiempoTranscurrido = DateTime.Now.Subtract(items[0].Fecha);

            }

            if (LoginPage.usuario.HorasComienzoVenta != 0 || LoginPage.usuario.HorasComienzoVenta != 0)
            {
                if (items.Count != 0)
                {
                    if (LoginPage.usuario.FechaTrabajo.Date != items[0].Fecha.Date)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("ERROR", "No es posible registrar la venta,\n ha execidido el plazo permitido.", "Cerrar");
                        return;
                    }
                }
            }
            else if (tiempoTranscurrido.TotalHours > LoginPage.usuario.HorasComienzoVenta)
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("ERROR", "No es posible registrar la venta,\n ha execidido el plazo permitido.", "Cerrar");

                return;
            }
            // Any exception from the steps below is recorded here, and the generic alert is shown
            // after the try block ends.
            int error = 0;
            Exception ex = null;
            try
            {
                if (await DisplayAlert("Información", "¿Desea generar el pedido predefinido?", "Si", "No"))
                {



                    // No timeout is given here, and location failures are not caught separately,
                    // so they reach the generic error.
                    Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));


                    int IdEstadoAlbaran;

                    // The payment state comes from the shown panel's picker, as in insertaStockMasivo.
                    // The mapping is COBRADO 1, VALE 2, and 3 otherwise.
                    if ((PanelPrecio.IsVisible ? PickerFormaPago : PickerFormaPagoSinPrecio).SelectedItem.ToString().ToUpper() == "COBRADO")
                    {
                        IdEstadoAlbaran = 1;
                    }
                    else if ((PanelPrecio.IsVisible ? PickerFormaPago : PickerFormaPagoSinPrecio).SelectedItem.ToString().ToUpper() == "VALE")
                    {
                        IdEstadoAlbaran = 2;
                    }
                    else
                    {
                        IdEstadoAlbaran = 3;
                    }


                    // A value of 0 means no order was chosen.
                    int selectedid = 0;

                    // Fetches the headers of the predefined orders available for this client.
                    HttpResponseMessage respuestaCabecera = PeticionPedidos.obtenerProductoPredefinido(idcliente, LoginPage.usuario.Token);

                    if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {

                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");

                        LoginPage.usuario = null;
                        Application.Current.MainPage =
                            new NavigationPage(new LoginPage());


                    }
                    else if ((int)respuestaCabecera.StatusCode == 404)
                    {

                        await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");
                        return;

                    }
                    else if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.OK)
                    {

                        // Each header becomes an id-and-description entry for the popup.
                        foreach (var item in PedidoClienteConsultaCabeceraDatosModel.FromJson(respuestaCabecera.Content.ReadAsStringAsync().Result))
                        {
                            itemsPredefinidos.Add(new ItemCabeceraPredefinido { Id = item.id, Descripcion = item.descripcion });

                        }

                        if (itemsPredefinidos.Count == 0)
                        {

                            await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");
                            return;
                        }


                        PopUpInfoPredefinidos popup = new PopUpInfoPredefinidos(itemsPredefinidos);
                        // The popup is pushed on the Rg.Plugins.Popup stack, and the method waits
                        // on its TaskCompletionSource for the id the user picks.
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);

                        selectedid = await popup.TaskCompletionSource.Task;





                    }
                    else
                    {

                        await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");
                        return;
                    }

                    // This covers both a popup that returned 0 and a non-OK response that skipped
                    // the popup.
                    if (selectedid == 0)
                    {


                        await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");
                        return;
                    }


                    int almac = 0;
                    if (accion.IdAccion == 2)
                    {
                        // The warehouse is taken by position, so the picker's items must be in the
                        // same order as LoginPage.almacenes; an unselected picker (index -1)
                        // throws into the catch.
                        almac = LoginPage.almacenes[PickerMaterial.SelectedIndex].Id;
                    }
                    else
                    {
                        almac = LoginPage.usuario.IdAlmacen;
                    }


                    // One request registers the whole predefined order under the current ticket,
                    // with the payment state, warehouse, location and action.
                    respuestaCabecera = 
                        PeticionPedidos.insertarProductoPredefinido(LoginPage.usuario.IdTrabajador, 
                            idcliente, selectedid, LoginPage.usuario.FechaTrabajo, 
                            DateTime.Now, almac, location.Latitude.ToString(), location.Longitude.ToString(), ticket, IdEstadoAlbaran, accion.IdAccion ,LoginPage.usuario.Token);

                    if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {

                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");

                        LoginPage.usuario = null;
                        Application.Current.MainPage =
                            new NavigationPage(new LoginPage());


                    }

                    // Status 300 and 404 are both reported to the user as no predefined orders.
                    if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.Ambiguous)
                    {

                        await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");

                    }
                    else if ((int)respuestaCabecera.StatusCode == 404)
                    {

                        await DisplayAlert("Error", "No hay pedidos predefinidos", "Ok");

                    }
                    else if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string _respuestaCabecera = respuestaCabecera.Content.ReadAsStringAsync().Result;

                        PedidoClienteRegistroConsultaDatosModel _respuesta = PedidoClienteRegistroConsultaDatosModel.FromJson(_respuestaCabecera);


                        await DisplayAlert("Información", "Venta registrada correctamente", "Ok");


                        ticket = _respuesta.Ticket;
                        ticketLabel.Text = _respuesta.Ticket;


                        inicializar();

                    }
                    else if (respuestaCabecera.StatusCode == System.Net.HttpStatusCode.Forbidden || respuestaCabecera.StatusCode == System.Net.HttpStatusCode.NotAcceptable)
                    {

                        await DisplayAlert("Error", "No hay stock disponible.\nSe eliminará el Ticket completo.", "Ok");
                        ticket = "0";
                        ticketLabel.Text = "";

                        inicializar();
                    }
                    else
                    {
                        await DisplayAlert("Error", "No se ha registrado la venta.", "Ok");

                    }

                }
            }
            catch (Exception e)
            {
                ex = e;
                error = 1;
            }

           

            // The alert is shown outside the catch block, once the try has ended.
            if (error == 1)
            {
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");

            }



        }


    }
}
