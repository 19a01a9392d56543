/*
 * Drives a page where a worker records and deletes stock transfers between warehouses for the
 * logged-in user's work date. Construction loads the day's transfers, the product catalogue and
 * the warehouse list from one server call into shared fields. It then fills the origin and
 * destination pickers according to the chosen action's operation type and warehouse flow. Tapping
 * a product builds a StockModel from the pickers, the quantity entry and the device location and
 * posts it, while tapping a transfer row deletes it if none of it has been used. After each
 * successful change the data is reloaded and both lists are rebound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Acr.UserDialogs;
using PrisaRelAccionesTrabajador;
using PrisaRelStock;
using PrisaRelWAPPAlmacen;
using PrisaRelWAPPProductos;
using PrisaRelWAPPTraspasos;
using PrisaRel.Api;
using PrisaRel.TraspasosConsulta;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Traspasos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TraspasosPage : ContentPage
    {
        /// <summary>
        /// Rows for the transfers list, rebuilt by each load. Quantities are kept as text, and the
        /// delete check compares those texts.
        /// </summary>
        List<ItemTraspaso> items;
        /// <summary>
        /// Product catalogue sorted by orden. The search filter reads from it and the product list
        /// is rebound from it.
        /// </summary>
        List<ItemProducto> itemsProductos;
        /// <summary>
        /// Holds the current search result. Clearing the search box sets it to the full product
        /// list.
        /// </summary>
        List<ItemProducto> itemsFiltrados;
        /// <summary>
        /// Action chosen for this page. Its IdTipoOperacionTraspaso and IdFlujoAlmacen decide which
        /// warehouses fill each picker, which pickers show, and how origin and destination ids are
        /// resolved.
        /// </summary>
        AccionesTrabajadorModel accion = new AccionesTrabajadorModel();
        /// <summary>
        /// Last parsed server response. It starts as a fresh model and is replaced only on a
        /// successful load, so a failed reload keeps the previous warehouses for picker lookups.
        /// </summary>
        TraspasosDatosModel ventas = new TraspasosDatosModel();
        /// <summary>
        /// Id of the transfer last chosen for deletion.
        /// </summary>
        int idStock;
        bool pregunta;

        public TraspasosPage(AccionesTrabajadorModel _accion)
        {
            InitializeComponent();

            accion = _accion;
            // Loading runs before the user check, so with no logged-in user the load fails inside
            // its own try and leaves empty lists.
            inicializar();
            // With no user the page stops here, and the pickers and header labels stay unfilled.
            if (LoginPage.usuario == null)
            {
                return;
            }
            // Needs ventas from the load above, since the pickers are filled from its warehouse
            // list.
            inicializarAlmacenes();
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.Text = accion.Descripcion;
            lblTituloCabecera.Text = accion.Descripcion;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance, not only on first display. An expired token sends the
            // app back to login, and a valid one is exchanged for a refreshed token stored on the
            // shared user.
            var tokenValido = TokenHandler.tokenActivo(LoginPage.usuario.Token);
            if (!tokenValido)
            {
                LoginPage.usuario = null;
                App.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                //metodo para refrescar token
                string token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
                LoginPage.usuario.Token = token;
            }
        }

        private void inicializar()
        {
            try
            {
                // One synchronous request returns transfers, products and warehouses for the
                // user's work date and worker id.
                var responseWSPost = PeticionTraspaso.getListaTraspaso(LoginPage.usuario.FechaTrabajo, LoginPage.usuario.IdTrabajador, LoginPage.usuario.Token);

                if (responseWSPost.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    App.Current.MainPage = new LoginPage();
                }

                // Any status other than 404 or 200 reaches the throw below, so the catch shows the
                // generic load error.
                if (responseWSPost.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                    items = new List<ItemTraspaso>();
                    itemsProductos = new List<ItemProducto>();
                }
                else if (responseWSPost.StatusCode == HttpStatusCode.OK)
                {
                    // .Result blocks until the body is read, before it is parsed into the shared
                    // model.
                    var bodyWSPost = responseWSPost.Content.ReadAsStringAsync().Result;
                    ventas = TraspasosDatosModel.FromJson(bodyWSPost);
                    items = new List<ItemTraspaso>();
                    foreach (WAPPTraspasosModel item in ventas.traspasos)
                    {
                        items.Add(new ItemTraspaso
                        {
                            Id = item.Id,
                            TraspasoProducto = item.Producto,
                            TraspasoAlmacen = item.Almacen,
                            TraspasoCantidad = item.Cantidad.ToString(),
                            TraspasoDisponible = item.CantidadDisponible.ToString(),
                            TraspasoAccion = item.Descripcion


                        });
                    }

                    itemsProductos = new List<ItemProducto>();
                    foreach (WAPPProductosModel item in ventas.productos)
                    {
                        itemsProductos.Add(new ItemProducto
                        {
                            Id = item.Id,
                            producto = item.Nombre,
                            familia = item.Familia,
                            orden = item.Orden
                        });
                    }

                    // Sorted here so filtering, which keeps the source order, also shows products
                    // by orden.
                    itemsProductos = itemsProductos.OrderBy(x => x.orden).ToList();
                }
                else
                {
                    throw new Exception();
                }

            }
            catch (Exception)
            {
                // Transfers are cleared on failure while products already loaded are kept, so a
                // failed reload still leaves the catalogue usable.
                items = new List<ItemTraspaso>();
                if (itemsProductos == null)
                {
                    itemsProductos = new List<ItemProducto>();
                }
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
            finally
            {
                // Runs on every path so both lists show what the fields now hold.
                refrescarViewTraspaso();
                refrescarViewProductos();
            }
        }

        private void filtrar()
        {
            // Matching is a case-sensitive substring test on the product name. For example "Agua"
            // matches "Agua 1L" but not "agua 1L". An empty box shows the whole catalogue.
            if (BoxBuscar.Text != "")
            {
                itemsFiltrados = itemsProductos.Where(x => x.producto.Contains(BoxBuscar.Text)).ToList();
            }
            else
            {
                itemsFiltrados = itemsProductos;
            }

            // Setting null first forces the list to rebind even when the same list object is
            // assigned again.
            productosListView.ItemsSource = null;
            productosListView.ItemsSource = itemsFiltrados;
        }

        /// <summary>
        /// Fills the pickers from ventas.almacenes by warehouse type, then sets which pickers are
        /// visible. Operation type 1 uses type-1 warehouses on both sides, 2 goes from type 1 to
        /// type 2, 3 uses type 2 on both sides, and 4 goes from type 2 to type 1. Any other type
        /// leaves both pickers empty.
        /// </summary>
        private void inicializarAlmacenes()
        {
            PickerAlmacenOrigen.Items.Clear();
            PickerAlmacenDestino.Items.Clear();

            if (accion.IdTipoOperacionTraspaso == 1)
            {
                foreach (WAPPAlmacenModel item in ventas.almacenes)
                {
                    if (item.IdTipoAmacen == 1)
                    {
                        PickerAlmacenOrigen.Items.Add(item.Nombre);
                        PickerAlmacenDestino.Items.Add(item.Nombre);
                    }
                }
            }
            if (accion.IdTipoOperacionTraspaso == 2)
            {

                foreach (WAPPAlmacenModel item in ventas.almacenes)
                {
                    if (item.IdTipoAmacen == 1)
                    {
                        PickerAlmacenOrigen.Items.Add(item.Nombre);
                    }
                    if (item.IdTipoAmacen == 2)
                    {
                        PickerAlmacenDestino.Items.Add(item.Nombre);
                    }
                }
            }
            if (accion.IdTipoOperacionTraspaso == 3)
            {
                foreach (WAPPAlmacenModel item in ventas.almacenes)
                {
                    if (item.IdTipoAmacen == 2)
                    {
                        PickerAlmacenOrigen.Items.Add(item.Nombre);
                        PickerAlmacenDestino.Items.Add(item.Nombre);
                    }
                }
            }

            if (accion.IdTipoOperacionTraspaso == 4)
            {
                foreach (WAPPAlmacenModel item in ventas.almacenes)
                {
                    if (item.IdTipoAmacen == 1)
                    {
                        PickerAlmacenDestino.Items.Add(item.Nombre);
                    }
                    if (item.IdTipoAmacen == 2)
                    {
                        PickerAlmacenOrigen.Items.Add(item.Nombre);
                    }

                }
            }

            // Flow 1 shows only the destination and flow 2 only the origin. For operation types 2
            // and 4 the hidden side is later taken from the user's own warehouse. Other flow
            // values leave visibility as it was.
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
            // A picker with a single option is preselected, so the user need not pick it.
            if (PickerAlmacenOrigen.Items.Count == 1)
            {
                PickerAlmacenOrigen.SelectedIndex = 0;
            }
            if (PickerAlmacenDestino.Items.Count == 1)
            {
                PickerAlmacenDestino.SelectedIndex = 0;
            }
        }





        /// <summary>
        /// The Stepper's own Value is ignored. Only the direction of the change is used to add or
        /// subtract 1 from the text in entryCantidad, so text typed by hand stays the base value.
        /// Non-numeric, null or empty text counts as 0.
        /// </summary>
        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            int numero;
            int actual;
            int.TryParse(entryCantidad.Text, out actual);

            if (e.NewValue > e.OldValue)
            {
                numero = actual + 1;
            }
            else
            {
                numero = actual - 1;
            }

            // Clamped at zero. With "0" in the box a decrement gives -1 and writes "0".
            if (numero < 0)
            {
                entryCantidad.Text = "0";
            }
            else
            {
                entryCantidad.Text = numero.ToString();
            }

        }

        /// <summary>
        /// Asks for confirmation, then calls the delete endpoint with the transfer id and reloads
        /// the page data on success.
        /// </summary>
        private async void eliminarStock(int id)
        {
            var answer = await DisplayAlert("Información", "¿Desea eliminar el traspaso?", "Si", "No");
            if (answer)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading("Espere...");
                    // The request is synchronous, and the loading dialog stays up until one of the
                    // statuses below is handled.
                    var responseWSPost = PeticionClientesVentasTicket.deleteVenta(id, LoginPage.usuario.Token);
                    if (responseWSPost.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        App.Current.MainPage = new LoginPage();
                    }
                    else if (responseWSPost.StatusCode == HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                    }
                    else if (responseWSPost.StatusCode == HttpStatusCode.OK)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Eliminar venta", "Traspaso eliminado correctamente", "Ok");
                        // Reload so the deleted row disappears from the transfers list.
                        inicializar();
                    }
                    else
                    {
                        // Other statuses reach the catch, which only rebinds the existing list.
                        throw new Exception();
                    }

                }
                catch (Exception e)
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Error", "Error al eliminar el traspaso", "Ok");
                    refrescarViewTraspaso();
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and posts the built stock movement. A 200 reloads the page
        /// silently, a 409 shows the server's response body as the message, and a 404 reports that
        /// the warehouse has no stock.
        /// </summary>
        private async void insertaStock(StockModel stock)
        {
            var answer = await DisplayAlert("Información", "¿Desea realizar el traspaso?", "Si", "No");
            if (answer)
            {
                UserDialogs.Instance.ShowLoading("Espere...");
                try
                {
                    var respuesta = PeticionClientesVentasTicket.insertaStock(stock, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        App.Current.MainPage = new LoginPage();
                    }
                    if (respuesta.StatusCode == HttpStatusCode.NotFound)
                    {
                        UserDialogs.Instance.HideLoading();
                        string bodyRespuesta = respuesta.Content.ReadAsStringAsync().Result;
                        await DisplayAlert("ERROR", "No hay stock disponible en ese almacén", "OK");

                    }
                    else if (respuesta.StatusCode == HttpStatusCode.OK)
                    {
                        UserDialogs.Instance.HideLoading();
                        inicializar();
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.Conflict)
                    {
                        UserDialogs.Instance.HideLoading();
                        var bodyRespuesta = respuesta.Content.ReadAsStringAsync().Result;
                        // The 409 body is shown as is, so the server's text becomes the user's
                        // message.
                        await DisplayAlert("ERROR", bodyRespuesta, "OK");
                    }
                    else
                    {
                        throw new Exception();
                    }

                }
                catch (Exception e)
                {
                    UserDialogs.Instance.HideLoading();
                    items = new List<ItemTraspaso>();
                    await DisplayAlert("Error", "Error al registrar el traspaso", "Ok");


                }

            }
        }

        /// <summary>
        /// Deletes a tapped transfer only when its quantity and available texts are equal, meaning
        /// none of it has been used. For example quantity "10" with "7" available is refused.
        /// </summary>
        async void TraspasosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemTraspaso clienteSeleccionado = e.Item as ItemTraspaso;
            if (clienteSeleccionado != null)
            {
                var answer = await DisplayAlert("Eliminar", "¿Desea eliminar la venta?", "Si", "No");
                if (answer)
                {

                    if (clienteSeleccionado.TraspasoCantidad != clienteSeleccionado.TraspasoDisponible)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "No se puede eliminar el traspaso.\nHay productos usados.", "Ok");
                    }
                    else
                    {
                        try
                        {

                            idStock = clienteSeleccionado.Id;
                            // eliminarStock is async void and returns at its own confirmation
                            // dialog, so the reload below runs before the deletion. eliminarStock
                            // reloads again after a successful delete. Exceptions raised inside it
                            // after its first await do not reach this catch.
                            eliminarStock(idStock);
                            inicializar();

                        }
                        catch (Exception ex)
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                        } finally {
                            // Clears the selection so the same row can be tapped again.
                            traspasosListView.SelectedItem = null;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Validates the visible pickers, then builds a stock movement for the tapped product and
        /// hands it to insertaStock.
        /// </summary>
        async void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemProducto arts = e.Item as ItemProducto;
            if (arts != null)
            {
                UserDialogs.Instance.ShowLoading("Espere...");
                // Only visible pickers must have a selection, because a hidden side is filled from
                // the user's warehouse for types 2 and 4.
                if (PickerAlmacenOrigen.IsVisible == true && PickerAlmacenOrigen.SelectedItem == null)
                {

                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("ERROR", "Selecciona el almacen de origen", "Ok");
                    productosListView.SelectedItem = null;
                }
                else if (PickerAlmacenDestino.IsVisible == true && PickerAlmacenDestino.SelectedItem == null)
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("ERROR", "Selecciona el almacen de destino", "Ok");
                    productosListView.SelectedItem = null;
                }
                else if (PickerAlmacenDestino.IsVisible == true && PickerAlmacenOrigen.IsVisible == true && PickerAlmacenOrigen.SelectedItem.ToString() == PickerAlmacenDestino.SelectedItem.ToString())
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("ERROR", "Los almacenes origen y destino son los mismos", "Ok");
                    productosListView.SelectedItem = null;
                }
                else
                {
                    try
                    {
                        StockModel stock = new StockModel();

                        // Non-numeric text throws here and ends in the generic error alert below.
                        // The typed quantity is sent unchanged.
                        stock.Cantidad = Convert.ToInt32(entryCantidad.Text);
                        stock.Fecha = LoginPage.usuario.FechaTrabajo;
                        stock.FechaAlta = DateTime.Now;
                        stock.FechaMovil = DateTime.Now;
                        stock.IdAccion = accion.IdAccion;
                        stock.IdFlujo = accion.IdFlujo;
                        // Types 1 and 3 read both pickers whatever their visibility, so both need
                        // a selection. A missing one throws and ends in the generic error alert.
                        if (accion.IdTipoOperacionTraspaso == 1)
                        {
                            // Warehouses are found by name, taking the first one with that name.
                            WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                            WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                            stock.IdAlmacenOrigen = origen.Id;
                            stock.IdAlmacen = destino.Id;
                        }
                        // Types 2 and 4 take the side whose picker is hidden from the user's own
                        // warehouse. Flow 1 hides the origin, flow 2 the destination, and flow 3
                        // reads both pickers.
                        if (accion.IdTipoOperacionTraspaso == 2)
                        {
                            if (accion.IdFlujoAlmacen == 1)
                            {
                                //El origen no aparece si fujoAlmacen = 1
                                WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = LoginPage.usuario.IdAlmacen;
                                stock.IdAlmacen = destino.Id;
                            }
                            if (accion.IdFlujoAlmacen == 2)
                            {
                                //El destino no aparece si fujoAlmacen = 2
                                WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = origen.Id;
                                stock.IdAlmacen = LoginPage.usuario.IdAlmacen;
                            }
                            if (accion.IdFlujoAlmacen == 3)
                            {
                                WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                                WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = origen.Id;
                                stock.IdAlmacen = destino.Id;
                            }
                        }
                        if (accion.IdTipoOperacionTraspaso == 3)
                        {
                            WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                            WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                            stock.IdAlmacenOrigen = origen.Id;
                            stock.IdAlmacen = destino.Id;
                        }
                        // Resolved the same way as type 2. Another operation type leaves both
                        // warehouse ids unset.
                        if (accion.IdTipoOperacionTraspaso == 4)
                        {
                            //En esta operación el glover es el trabajador por lo que se materializa el almacen origen o destino como el del trabajador
                            if (accion.IdFlujoAlmacen == 1)
                            {
                                //El origen no aparece si fujoAlmacen = 1
                                WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = LoginPage.usuario.IdAlmacen;
                                stock.IdAlmacen = destino.Id;
                            }
                            if (accion.IdFlujoAlmacen == 2)
                            {
                                //El destino no aparece si fujoAlmacen = 2
                                WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = origen.Id;
                                stock.IdAlmacen = LoginPage.usuario.IdAlmacen;
                            }
                            if (accion.IdFlujoAlmacen == 3)
                            {
                                WAPPAlmacenModel origen = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenOrigen.SelectedItem.ToString());
                                WAPPAlmacenModel destino = ventas.almacenes.FirstOrDefault(x => x.Nombre == PickerAlmacenDestino.SelectedItem.ToString());
                                stock.IdAlmacenOrigen = origen.Id;
                                stock.IdAlmacen = destino.Id;
                            }

                        }

                        // Fixed at 1 for every movement sent from this page.
                        stock.IdEstadoAlbaran = 1;
                        stock.IdTrabajadorDescarga = LoginPage.usuario.IdTrabajador;
                        stock.IdProducto = arts.Id;

                        Location location = null;

                        // A location is required. If it can't be read, or comes back null, nothing
                        // is sent.
                        try
                        {
                            location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                        }
                        catch (Exception)
                        {
                            await DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar el traspaso", "Cerrar");
                        }

                        if (location != null)
                        {
                            stock.Latitud = location.Latitude.ToString();
                            stock.Longitud = location.Longitude.ToString();

                            // Not awaited. insertaStock returns at its confirmation dialog, so the
                            // loading indicator is hidden while the user answers.
                            insertaStock(stock);
                            UserDialogs.Instance.HideLoading();
                        }

                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                    }finally {
                        // Runs on every outcome, so the loading indicator never stays up and the
                        // same product can be tapped again.
                        UserDialogs.Instance.HideLoading();
                        productosListView.SelectedItem = null;
                    }

                }

            }
        }

        /// <summary>
        /// Null first forces a rebind of the same list object.
        /// </summary>
        void refrescarViewTraspaso()
        {
            traspasosListView.ItemsSource = null;
            traspasosListView.ItemsSource = items;
        }
        /// <summary>
        /// Rebinds the full catalogue in orden order. This also drops any search filter still in
        /// the box.
        /// </summary>
        void refrescarViewProductos()
        {
            productosListView.ItemsSource = null;
            productosListView.ItemsSource = itemsProductos.OrderBy(x => x.orden).ToList();
        }

        /// <summary>
        /// Refilters on each text change, so the list follows every keystroke.
        /// </summary>
        void BoxBuscar_TextChanged(object sender, TextChangedEventArgs e)
        {
            filtrar();
        }
    }
}
