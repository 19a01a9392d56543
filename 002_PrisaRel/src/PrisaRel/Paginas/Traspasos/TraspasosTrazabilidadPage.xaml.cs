/*
 * Runs a Xamarin.Forms screen that lists the current worker's stock transfers for the work date,
 * looks up traceable lots of a product in an origin warehouse, and registers or deletes transfers
 * through the API helpers. The constructor calls inicializar, which loads one response into ventas
 * (transfers, products and warehouses), and then inicializarAlmacenes, which reads
 * ventas.almacenes, so that order is required. BtnFinger_Clicked fills the lot list, and tapping a
 * lot builds a StockModel that insertaStock posts before reloading through inicializar. Tapping a
 * transfer row deletes it through eliminarStock. The static LoginPage.usuario supplies the token,
 * work date, worker id and own warehouse to every request.
 */
using PrisaRelAccionesTrabajador;
using PrisaRelStock;
using PrisaRelWAPPAlmacen;
using PrisaRelWAPPProductos;
using PrisaRelWStockOrigenTrazabilidadDisponibilidad;
using PrisaRel.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Traspasos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TraspasosTrazabilidadPage : ContentPage
    {

        /// <summary>
        /// Action this page was opened for; its operation type and warehouse flow decide which
        /// warehouses fill each picker, which pickers show and how the origin and destination ids
        /// are set.
        /// </summary>
        AccionesTrabajadorModel accion = new AccionesTrabajadorModel();
        /// <summary>
        /// Rows bound to traspasosListView, rebuilt from ventas.traspasos by inicializar.
        /// </summary>
        List<ItemTraspasoTrazabilidad> items ;
        /// <summary>
        /// Pairs each PickerProducto position (index) with its product id, so BtnFinger_Clicked can
        /// map the picker's SelectedIndex back to a product.
        /// </summary>
        List<ItemProductoTrazabilidad> itemsProductos;
        List<WStockOrigenTrazabilidadDisponibilidad> productosDisponibles;
        /// <summary>
        /// Lot rows bound to productosListView; only BtnFinger_Clicked rebuilds them, so they stay
        /// null until the first lookup.
        /// </summary>
        List<ItemTrazabilidad> trazabilidad;
        /// <summary>
        /// Last successful load from inicializar; inicializarAlmacenes and the warehouse lookups by
        /// name all read its almacenes list.
        /// </summary>
        PrisaRel.TraspasosConsulta.TraspasosDatosModel ventas = new PrisaRel.TraspasosConsulta.TraspasosDatosModel();
        /// <summary>
        /// Id of the transfer row most recently tapped for deletion.
        /// </summary>
        int idStock;
        bool pregunta = false;

        public TraspasosTrazabilidadPage(AccionesTrabajadorModel _accion)
        {
            InitializeComponent();
            accion = _accion;
            inicializar();
            if (LoginPage.usuario == null)
            {
                return;
            }
            inicializarAlmacenes();
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.Text = accion.Descripcion;
            lblTituloCabecera.Text = accion.Descripcion;

        }
        /// <summary>
        /// Each time the page shows, an expired token sends the user back to a fresh login page
        /// inside a NavigationPage, and a live token is replaced by its refreshed value.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            { LoginPage.usuario = null; Application.Current.MainPage = new NavigationPage(new LoginPage()); }
            else LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        void inicializar()//Metodo Para Mostrar los Datos en la tabla
        {
            try
            {
                // The request runs synchronously, and the body is read with .Result, so the UI
                // thread waits for the server.
                System.Net.Http.HttpResponseMessage respuesta = PeticionTraspaso.getListaTraspaso(LoginPage.usuario.FechaTrabajo, LoginPage.usuario.IdTrabajador, LoginPage.usuario.Token);
                // An Unauthorized response does not match NotFound or OK below, so it also reaches
                // the final else and ends in the catch after the login page has been set.
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized) { DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok"); LoginPage.usuario = null; Application.Current.MainPage = new LoginPage(); }
                // On NotFound the lists are emptied, but ventas keeps whatever it held before, so
                // the warehouse pickers are not affected.
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                    items = new List<ItemTraspasoTrazabilidad>();
                    itemsProductos = new List<ItemProductoTrazabilidad>();
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;
                    ventas = PrisaRel.TraspasosConsulta.TraspasosDatosModel.FromJson(datos);

                    items = new List<ItemTraspasoTrazabilidad>();

                    foreach (PrisaRelWAPPTraspasos.WAPPTraspasosModel v in ventas.traspasos)
                    {
                       items.Add(new ItemTraspasoTrazabilidad() { Id = v.Id,
                                                                  TraspasoProducto = v.Producto, 
                                                                  TraspasoAlmacen=v.Almacen,
                                                                  TraspasoCantidad=v.Cantidad.ToString(), 
                                                                  TraspasoDisponible=v.CantidadDisponible.ToString(),
                                                                  TraspasoAccion = v.Descripcion });
                    }

                    // The picker is cleared and refilled in the same loop that builds
                    // itemsProductos, so position i in the picker and index i in the list always
                    // refer to the same product; e.g. products [A, B] give picker entries 0:A and
                    // 1:B and rows {index 0, A.Id} and {index 1, B.Id}.
                    itemsProductos = new List<ItemProductoTrazabilidad>();

                    int i = 0;

                    PickerProducto.Items.Clear();

                    foreach (PrisaRelWAPPProductos.WAPPProductosModel prod in ventas.productos)
                    {
                        itemsProductos.Add(new ItemProductoTrazabilidad() { index = i, Id = prod.Id, producto = prod.Concepto, familia = prod.Familia });
                        PickerProducto.Items.Add(prod.Concepto);
                        i++;
                    }
                    
                }
                else { throw new Exception(); }
            }
            catch (Exception ex)
            {
                // DisplayAlert is not awaited here, so the method goes on to the finally block
                // while the alert is still open.
                items = new List<ItemTraspasoTrazabilidad>();
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
            finally
            {                
                // Both lists are rebound on every path, including errors; the product list shows
                // the last lot lookup, not itemsProductos.
                refrescarViewTraspaso();
                refrescarViewProductos();
            }
        }

        /// <summary>
        /// Fills the origin and destination pickers from ventas.almacenes according to the
        /// operation type: type 1 puts warehouse type 1 in both, type 2 puts type 1 in origin and
        /// type 2 in destination, type 3 puts type 2 in both, and type 4 puts type 2 in origin and
        /// type 1 in destination. Any other value leaves both pickers empty.
        /// </summary>
        void inicializarAlmacenes()
        {
            PickerAlmacenOrigen.Items.Clear();
            PickerAlmacenDestino.Items.Clear();

            if (accion.IdTipoOperacionTraspaso == 1)
            {
                foreach (WAPPAlmacenModel alm in ventas.almacenes)
                {
                    if (alm.IdTipoAmacen == 1)
                    {
                        PickerAlmacenOrigen.Items.Add(alm.Nombre);
                        PickerAlmacenDestino.Items.Add(alm.Nombre);
                    }

                }
            }
            if (accion.IdTipoOperacionTraspaso == 2)
            {
                foreach (WAPPAlmacenModel alm in ventas.almacenes)
                {
                    if (alm.IdTipoAmacen == 1)
                    {
                        PickerAlmacenOrigen.Items.Add(alm.Nombre);
                    }
                    if (alm.IdTipoAmacen == 2)
                    {
                        PickerAlmacenDestino.Items.Add(alm.Nombre);
                    }

                }
            }
            if (accion.IdTipoOperacionTraspaso == 3)
            {
                foreach (WAPPAlmacenModel alm in ventas.almacenes)
                {
                    if (alm.IdTipoAmacen == 2)
                    {
                        PickerAlmacenOrigen.Items.Add(alm.Nombre);
                        PickerAlmacenDestino.Items.Add(alm.Nombre);
                    }

                }
            }
            if (accion.IdTipoOperacionTraspaso == 4)
            {
                foreach (WAPPAlmacenModel alm in ventas.almacenes)
                {
                    if (alm.IdTipoAmacen == 1)
                    {                       
                        PickerAlmacenDestino.Items.Add(alm.Nombre);
                    }
                    if (alm.IdTipoAmacen == 2)
                    {
                        PickerAlmacenOrigen.Items.Add(alm.Nombre);
                    }
                }
            }


            // Flow 1 shows only the destination picker, flow 2 only the origin and flow 3 both;
            // other values keep the visibility set in the XAML.
            if (accion.IdFlujoAlmacen == 1)
            {
                PickerAlmacenOrigen.IsVisible = false;
                PickerAlmacenDestino.IsVisible = true;
            }
            if (accion.IdFlujoAlmacen == 2)
            {
                PickerAlmacenOrigen.IsVisible = true;
                PickerAlmacenDestino.IsVisible = false;
            }
            if (accion.IdFlujoAlmacen == 3)
            {
                PickerAlmacenOrigen.IsVisible = true;
                PickerAlmacenDestino.IsVisible = true;
            }

            // Establece la selección de la barra a 0 cuando sólo tiene un elemento
            if (PickerAlmacenOrigen.Items.Count == 1) { PickerAlmacenOrigen.SelectedIndex = 0; }
            if (PickerAlmacenDestino.Items.Count == 1) { PickerAlmacenDestino.SelectedIndex = 0; }

        }

        /// <summary>
        /// The stepper only gives the direction: the value comes from the entry text, which moves
        /// by one and is floored at zero. For example, text "3" with a step up becomes "4", and
        /// empty text with a step down gives -1, which is written as "0".
        /// </summary>
        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e) //Permite Sumar o Restar
        {
            int valor;
            int actual;
            // Non-numeric, null or empty text counts as 0.
            int.TryParse(entryCantidad.Text, out actual);
            if (e.NewValue > e.OldValue)
            {
                valor = actual + 1;
            }
            else
            {
                valor = actual - 1;
            }
            if (valor < 0)
            {
                entryCantidad.Text = "0";
            }
            else
            {
                entryCantidad.Text = valor.ToString();
            }
        }
        /// <summary>
        /// Sends the delete request synchronously before its first await, so the request has gone
        /// out by the time a caller that does not await it continues. On OK it shows a confirmation
        /// and then reloads the page data.
        /// </summary>
        async void eliminarStock(int id)
        {
            try
            {
                // The id passed in is the transfer row's Id, set by TraspasosListView_ItemTapped.
                System.Net.Http.HttpResponseMessage respuesta = PeticionClientesVentasTicket.deleteVenta(id, LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized) { await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok"); LoginPage.usuario = null; Application.Current.MainPage = new LoginPage(); }
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await DisplayAlert("Eliminar venta", "Venta eliminada correctamente", "Ok");
                    inicializar();
                }
                else { throw new Exception(); }
            }
            catch (Exception ex)
            {
                // Only the transfer list is rebound here; its data is not reloaded.
                await DisplayAlert("Error", "Error al eliminar la venta", "Ok");
                refrescarViewTraspaso();
            }

        }
        /// <summary>
        /// Posts one stock movement built by ProductosListView_ItemTapped. OK reloads everything
        /// through inicializar, NotFound reports no stock in the warehouse, and Conflict shows the
        /// server's response body as the message.
        /// </summary>
        void insertaStock(StockModel stock)
        {
            try
            {
                System.Net.Http.HttpResponseMessage respuesta = PeticionClientesVentasTicket.insertaStock(stock, LoginPage.usuario.Token);
                // As in inicializar, an Unauthorized response also falls to the final else and
                // ends in the catch.
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized) { DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok"); LoginPage.usuario = null; Application.Current.MainPage = new LoginPage(); }
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;
                    
                    DisplayAlert("ERROR", "No hay stock disponible en ese almacén", "OK");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    inicializar();
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", datos, "OK");
                }
                else { throw new Exception(); }
            }
            catch (Exception ex)
            {
                items = new List<ItemTraspasoTrazabilidad>();
                DisplayAlert("Error", "Error al registrar la venta", "Ok");
            }
        }
        /// <summary>
        /// Deletes a transfer after confirmation, but only while none of its quantity has been
        /// used.
        /// </summary>
        private async void TraspasosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var clienteSeleccionado = e.Item as ItemTraspasoTrazabilidad;
            if (clienteSeleccionado != null)
            {
                var revert = await DisplayAlert("Eliminar", "¿Desea eliminar la venta?", "Si", "No");
                if (revert)
                {
                    // The two values are compared as the strings made in inicializar, so a
                    // transfer of 10 with 10 available can be deleted, while 10 with 7 available
                    // is refused.
                    if (clienteSeleccionado.TraspasoCantidad != clienteSeleccionado.TraspasoDisponible)
                    {
                        await DisplayAlert("Error", "No se puede eliminar el traspaso.\nHay productos usados.", "Ok");
                    }
                    else
                    {
                        try
                        {
                            idStock = clienteSeleccionado.Id;
                            // eliminarStock is async void and cannot be awaited; this inicializar
                            // runs once the delete request has returned, and on OK eliminarStock
                            // reloads again after its alert is closed.
                            eliminarStock(idStock);
                            inicializar();
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                        }
                        finally
                        {
                            traspasosListView.SelectedItem = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Registers a movement for the tapped lot: visible pickers must have a selection, the two
        /// selections must differ when both show, and each exit clears the list selection so the
        /// same lot can be tapped again.
        /// </summary>
        private async void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var familiaSeleccionada = e.Item as ItemTrazabilidad;

            if (familiaSeleccionada != null)
            {
                if (PickerAlmacenOrigen.IsVisible)
                    if (PickerAlmacenOrigen.SelectedItem == null)
                    {
                        await DisplayAlert("ERROR", "Selecciona el almacen de origen", "Ok");
                        productosListView.SelectedItem = null;
                        return;
                    }

                if (PickerAlmacenDestino.IsVisible)
                    if (PickerAlmacenDestino.SelectedItem == null)
                    {
                        await DisplayAlert("ERROR", "Selecciona el almacen de destino", "Ok");
                        productosListView.SelectedItem = null;
                        return;
                    }

                if (PickerAlmacenDestino.IsVisible && PickerAlmacenOrigen.IsVisible)
                {
                    // Warehouses are compared by display name, the same key used later to look up
                    // their ids.
                    if (PickerAlmacenOrigen.SelectedItem.ToString() == PickerAlmacenDestino.SelectedItem.ToString())
                    {
                        await DisplayAlert("ERROR", "Los almacenes origen y destino son los mismos", "Ok");
                        productosListView.SelectedItem = null;
                        return;
                    }
                }

                try
                {
                    StockModel stock = new StockModel();

                    // Null text converts to 0, while non-numeric text throws a FormatException
                    // that the catch below reports as an unexpected error.
                    stock.Cantidad = Convert.ToInt32(entryCantidad.Text);
                   

                    stock.Fecha = LoginPage.usuario.FechaTrabajo;
                    stock.FechaAlta = DateTime.Now;
                    stock.FechaMovil = DateTime.Now;

                    stock.IdAccion = accion.IdAccion;
                    stock.IdFlujo = accion.IdFlujo;

                    // Origin and destination ids are resolved by name with FirstOrDefault, so if
                    // two warehouses share a name the first one wins. Types 1 and 3 always read
                    // both pickers.
                    if (accion.IdTipoOperacionTraspaso == 1)
                    {
                        var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                        var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                        stock.IdAlmacenOrigen = almacenOrigen.Id;
                        stock.IdAlmacen = almacenDestino.Id;
                    }
                    // For types 2 and 4, the side whose picker is hidden (flow 1 hides the origin,
                    // flow 2 the destination) takes the user's own warehouse id instead.
                    if (accion.IdTipoOperacionTraspaso == 2)
                    {
                        if (accion.IdFlujoAlmacen == 1)
                        {
                            var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = LoginPage.usuario.IdAlmacen;
                            stock.IdAlmacen = almacenDestino.Id;
                        }
                        if (accion.IdFlujoAlmacen == 2)
                        {
                            var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = almacenOrigen.Id;
                            stock.IdAlmacen = LoginPage.usuario.IdAlmacen;
                        }
                        if (accion.IdFlujoAlmacen == 3)
                        {
                            var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                            var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = almacenOrigen.Id;
                            stock.IdAlmacen = almacenDestino.Id;
                        }
                    }
                    if (accion.IdTipoOperacionTraspaso == 3)
                    {
                        var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                        var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                        stock.IdAlmacenOrigen = almacenOrigen.Id;
                        stock.IdAlmacen = almacenDestino.Id;
                    }
                    if (accion.IdTipoOperacionTraspaso == 4)
                    {
                        if (accion.IdFlujoAlmacen == 1)
                        {
                            var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = LoginPage.usuario.IdAlmacen;
                            stock.IdAlmacen = almacenDestino.Id;
                        }

                        else if (accion.IdFlujoAlmacen == 2)
                        {
                            var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = almacenOrigen.Id;
                            stock.IdAlmacen = LoginPage.usuario.IdAlmacen;
                        }
                        else if (accion.IdFlujoAlmacen == 3)
                        {
                            var almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                            var almacenDestino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());

                            stock.IdAlmacenOrigen = almacenOrigen.Id;
                            stock.IdAlmacen = almacenDestino.Id;
                        }
                    }
                    stock.IdEstadoAlbaran = 1;
                    stock.IdTrabajadorDescarga = LoginPage.usuario.IdTrabajador;
                    // Product id and traceability come from the tapped lot row, not from
                    // PickerProducto.
                    stock.IdProducto = familiaSeleccionada.Id;
                    stock.Trazabilidad = familiaSeleccionada.Trazabilidad;
                    Xamarin.Essentials.Location locAux = null;

                    // Failures of the location request land in the catch, so no stock is sent. A
                    // null location only leaves latitude and longitude unset.
                    locAux = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest(
                                                Xamarin.Essentials.GeolocationAccuracy.Best));
                    if (locAux != null)
                    {
                        stock.Latitud = locAux.Latitude.ToString();
                        stock.Longitud = locAux.Longitude.ToString();
                    }
                    insertaStock(stock);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                }
                finally
                {
                    // Runs on every path, including validation passing and errors, so the lot row
                    // never stays highlighted.
                    productosListView.SelectedItem = null;
                }
            }
        }
        /// <summary>
        /// Setting ItemsSource to null first makes the ListView rebind even when the same List
        /// instance is assigned again, because a List raises no change notifications.
        /// </summary>
        void refrescarViewTraspaso()
        {
            traspasosListView.ItemsSource = null;
            traspasosListView.ItemsSource = items;
        }
        /// <summary>
        /// Shows the current lot lookup results, which inicializar does not clear, so after a
        /// reload the last lookup stays on screen.
        /// </summary>
        void refrescarViewProductos()
        {
            productosListView.ItemsSource = null;
            productosListView.ItemsSource = trazabilidad;
        }


        /// <summary>
        /// Looks up the available lots of the selected product in the origin warehouse, which must
        /// be selected first.
        /// </summary>
        private void BtnFinger_Clicked(object sender, EventArgs e)
        {
            if (PickerAlmacenOrigen.SelectedItem == null)
            {
                DisplayAlert("ERROR", "Selecciona el almacen de origen", "Ok");
                return;
            }
            // The origin warehouse is found by display name; hidden or not, this picker must have
            // a selection for the lookup.
            WAPPAlmacenModel almacenOrigen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());

            try
            {

                // The product is found by matching PickerProducto.SelectedIndex to the index
                // stored in itemsProductos. With no product selected the index is -1, no row
                // matches, and the resulting exception is handled by the catch below.
                System.Net.Http.HttpResponseMessage respuesta = PeticionClientesVentasTicket.getListaProductosTrazabilidad(almacenOrigen.Id, itemsProductos.FirstOrDefault(x=> x.index == PickerProducto.SelectedIndex).Id, LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized) { DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok"); LoginPage.usuario = null; Application.Current.MainPage = new LoginPage(); }
                // On NotFound the previous lot list is left as it was, and the finally block
                // rebinds it unchanged.
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;

                    DisplayAlert("ERROR", "No hay stock disponible en ese almacén", "OK");
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;

                    productosDisponibles = WStockOrigenTrazabilidadDisponibilidad.FromJson(datos).ToList();

                    // Each available lot becomes one row carrying its origin stock id, available
                    // quantity and traceability code, numbered from 0 in response order.
                    trazabilidad = new List<ItemTrazabilidad>();

                    int i = 0;

                    foreach (WStockOrigenTrazabilidadDisponibilidad sto in productosDisponibles)
                    {
                        trazabilidad.Add(new ItemTrazabilidad()
                        {
                            Index = i,
                            Id = sto.IdProducto,
                            IdStock = sto.IdStockOrigen,
                            Producto = sto.Producto,
                            Cantidad = sto.CantidadDisponible,
                            Trazabilidad = sto.Trazabilidad
                        });
                        i++;
                    }
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    string datos;
                    datos = respuesta.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", datos, "OK");
                }
                else { throw new Exception(); }
            }
            catch (Exception ex)
            {
                items = new List<ItemTraspasoTrazabilidad>();
                DisplayAlert("Error", "Error al registrar la venta", "Ok");
            }
            finally
            {
                // Rebinding happens on every path so the list reflects the latest trazabilidad,
                // whether or not it changed.
                refrescarViewProductos();
            }
        }
    }
}
