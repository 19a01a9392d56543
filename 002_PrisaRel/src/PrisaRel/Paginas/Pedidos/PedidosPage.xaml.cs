/*
 * Presents an order-entry screen for one client. On construction it fetches the client's data,
 * products and employees from the server and fills the pickers, then shows the logged-in user's
 * name, work date and warehouse. The user builds a list of product lines, and tapping a listed
 * line removes it. On register, the page builds an order model from the pickers and that list and
 * posts it, and a successful post sends a text notification summarising the order. Every request
 * uses the static login user's token, and each appearance of the page either refreshes that token
 * or returns to the login screen.
 */
using PrisaRel.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosPage : ContentPage
    {
        /// <summary>
        /// Starts as an empty model so cliente.Nombre and cliente.Id can be read even if loading
        /// fails; a 200 response replaces it with the client returned by the server.
        /// </summary>
        PrisaRelClientes.ClientesModel cliente = new PrisaRelClientes.ClientesModel();
        ClientePedidoConsulta.ClientePedidoDatosModel datosPedidos = new ClientePedidoConsulta.ClientePedidoDatosModel();
        /// <summary>
        /// itemsProductos and itemsEmpleados are filled in the same order as PickerProducto and
        /// PickerEmpleado, so a picker's SelectedIndex is used directly as an index into these
        /// lists.
        /// </summary>
        List<ItemProducto> itemsProductos;
        List<ItemEmpleado> itemsEmpleados;
        /// <summary>
        /// Holds the product lines added but not yet sent; it is the list view's ItemsSource and
        /// becomes the order's breakdown.
        /// </summary>
        List<ItemProductoRegistro> itemsProductoRegistro;
        int idcliente;
        bool pregunta;
        public PedidosPage(int _idcliente)
        {
            InitializeComponent();
            this.idcliente = _idcliente;
            // Loading runs before the labels are set so that clienteLabel shows the name of the
            // client just fetched, not the empty default.
            inicializar();
            if (LoginPage.usuario == null)
            {
                return;
            }
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            clienteLabel.Text = cliente.Nombre;
            itemsProductoRegistro = new List<ItemProductoRegistro>();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On every appearance, an inactive token clears the session and swaps the root page
            // for a login page inside a navigation page. An active token is replaced by its
            // refreshed value so later requests carry it.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);

            }
        }
        private void inicializar()
        {
            try
            {
                // The request and the .Result body read block the calling thread until the server
                // answers.
                HttpResponseMessage response = PeticionPedidos.getDatosClientePedidos(idcliente, LoginPage.usuario.Token);
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new PrisaRel.LoginPage();
                }
                // A 404 leaves both lists empty and the pickers without items. Any status other
                // than 404 or 200 reaches the final else and throws, so it ends in the generic
                // loading alert.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                    itemsProductos = new List<ItemProducto>();
                    itemsEmpleados = new List<ItemEmpleado>();
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string jsonString = response.Content.ReadAsStringAsync().Result;
                    datosPedidos = ClientePedidoConsulta.ClientePedidoDatosModel.FromJson(jsonString);
                    cliente = datosPedidos.Cliente;
                    itemsProductos = new List<ItemProducto>();
                    // The running index records each item's position, which matches the position
                    // of the text added to the picker in the same pass; for example, the third
                    // product gets index 2 and is PickerProducto item 2.
                    int index = 0;
                    foreach (var item in datosPedidos.clientesProductos)
                    {
                        itemsProductos.Add(new ItemProducto() { index = index, Id = item.IdProducto, producto = item.Producto, precio = item.Precio, familia = item.Familia });
                        index += 1;
                        PickerProducto.Items.Add(item.Producto);
                    }
                    itemsEmpleados = new List<ItemEmpleado>();
                    index = 0;
                    foreach (var item in datosPedidos.empleados)
                    {
                        itemsEmpleados.Add(new ItemEmpleado() { index = index, Id = item.Id, IdTrabajador = item.IdTrabajador, Nombre = item.Nombre, Apellidos = item.Apellidos });
                        index += 1;
                        PickerEmpleado.Items.Add(item.Nombre + " " + item.Apellidos);
                    }
                    // The priority options are added in this order so that SelectedIndex 0, 1 and
                    // 2 maps to IdPrioridad 1, 2 and 3 when the order is built.
                    PickerPrioridad.Items.Add("Baja");
                    PickerPrioridad.Items.Add("Media");
                    PickerPrioridad.Items.Add("Alta");

                }
                else
                {
                    throw new Exception();
                }
            }catch(Exception err)
            {
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
        }
        private void insertaPedido(PrisaRelPedidoClienteConsultaDatosModel.PedidoClienteConsultaDatosModel pedido)
        {
            try
            {
                HttpResponseMessage response = PeticionPedidos.insertaPedido(pedido, LoginPage.usuario.Token);
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new PrisaRel.LoginPage();
                }
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    string mensaje = response.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", "Pedido no registrado", "OK");
                }
                else if(response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    List<int> listaUsuarios = new List<int>();
                    List<string> listaToken = new List<string>();
                    string notificacion = "\n";
                    string prioridad = "";

                    // Decodes the stored priority back to text; for example, IdPrioridad 2 gives
                    // "MEDIA", and a value outside 1 to 3 leaves the text empty.
                    if(pedido.pedido.IdPrioridad == 1)
                    {
                        prioridad = "BAJA";
                    }else if (pedido.pedido.IdPrioridad == 2)
                    {
                        prioridad = "MEDIA";
                    }else if(pedido.pedido.IdPrioridad == 3)
                    {
                        prioridad = "ALTA";
                    }
                    notificacion += "Prioridad: " + prioridad + "\n";
                    notificacion += "Cliente:" + clienteLabel.Text + "\n";
                    notificacion += "Fecha pedido: " + pedido.pedido.FechaPedido.ToString("dd-MM-yyyy") + "\n";
                    notificacion += "Hora pedido: " + pedido.pedido.HoraPedido + "\n";
                    notificacion += "----------------------\n";
                    int index = 0;
                    // Each order line is numbered from 1 with its name and quantity and is
                    // followed by a dashed rule.
                    foreach (var item in pedido.pedidoDesglose)
                    {
                        notificacion += "Pedido " + (index + 1) + ":" + item.Nombre + "\n";
                        notificacion += "Cantidad: " + item.Cantidad.ToString() + "\n";
                        notificacion += "----------------------\n";
                        index += 1;
                    }
                    notificacion += "Observaciones: " + pedido.pedido.Pedido + "\n";
                    // The only recipient token is the logged-in user's notification id prefixed
                    // with "E"; the user-id array passed alongside stays empty.
                    listaToken.Add("E" + LoginPage.usuario.IdNotificacion);
                    PeticionesNotificaciones.enviarNotificacion("NUEVO PEDIDO", notificacion, listaUsuarios.ToArray(), listaToken.ToArray(), LoginPage.usuario.Token);
                    DisplayAlert("Información", "Pedido registrado correctamente.", "Ok");
                }else if(response.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // On 409 the server's response body is shown to the user as the error text.
                    string mensaje = response.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", mensaje, "OK");
                }
                else
                {
                    throw new Exception();
                }
               
            }
            catch (Exception err)
            {
                DisplayAlert("Error", "Error al registrar el pedido", "Ok");
            }
        }

        private async void btnRegistrar_clicked(System.Object sender, System.EventArgs e)
        {
            // An order with no product lines is allowed only after the user confirms; answering No
            // returns before anything is validated or sent.
            if (itemsProductoRegistro.Count() == 0)
            {
                var isAuthorised = await DisplayAlert("Información", "El pedido no tiene productos asignados.\n¿Desea continuar?", "Si", "No");
                if (!isAuthorised)
                {

                    return;
                }
            }
            // Priority is required, but the assigned employee is optional: IdEmpleadoAsignado is
            // set only when one is chosen.
            if (PickerPrioridad.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione la prioridad", "Ok");
            }
            else
            {
                var pedidoClienteConsultaDatosModel = new PrisaRelPedidoClienteConsultaDatosModel.PedidoClienteConsultaDatosModel();
                pedidoClienteConsultaDatosModel.pedido = new PrisaRelWAPPClientePedido.WAPPClientePedidoModel();
                pedidoClienteConsultaDatosModel.pedido.FechaPedido = DatePickerFechaPedido.Date;
                // A new order is not yet served, so the served date and serving employee are sent
                // as null, while the registration time comes from the device clock.
                pedidoClienteConsultaDatosModel.pedido.FechaServido = null;
                pedidoClienteConsultaDatosModel.pedido.IdEmpleadoServido = null;
                pedidoClienteConsultaDatosModel.pedido.FechaRegistroPedido = DateTime.Now;
                pedidoClienteConsultaDatosModel.pedido.HoraPedido = TimePickerHoraPedido.Time;
                pedidoClienteConsultaDatosModel.pedido.IdCliente = cliente.Id;
                pedidoClienteConsultaDatosModel.pedido.IdEmpleadoPedido = LoginPage.usuario.IdTrabajador;
                // Picker index 0 (Baja) becomes IdPrioridad 1, which matches the decoding in
                // insertaPedido.
                pedidoClienteConsultaDatosModel.pedido.IdPrioridad = PickerPrioridad.SelectedIndex + 1;
                pedidoClienteConsultaDatosModel.pedido.Pedido = entryObservaciones.Text;
                if (PickerEmpleado.SelectedIndex != -1)
                {
                    // Stores the employee's IdTrabajador, not its Id, taken from the list entry at
                    // the picker's index.
                    pedidoClienteConsultaDatosModel.pedido.IdEmpleadoAsignado = itemsEmpleados[PickerEmpleado.SelectedIndex].IdTrabajador;
                }
                pedidoClienteConsultaDatosModel.pedidoDesglose = new List<PrisaRelWAPPClientePedidoDesglose.WAPPClientePedidoDesgloseModel>();
                foreach (var item in itemsProductoRegistro)
                {
                    var pedidoDesglose = new PrisaRelWAPPClientePedidoDesglose.WAPPClientePedidoDesgloseModel();
                    // Each line is sent with zero ids; only the product, quantity and name come
                    // from the pending list.
                    pedidoDesglose.IdClientePedido = 0;
                    pedidoDesglose.Id = 0;
                    pedidoDesglose.IdProducto = item.idProducto;
                    pedidoDesglose.Cantidad = item.cantidad;
                    pedidoDesglose.Nombre = item.nombre;
                    pedidoClienteConsultaDatosModel.pedidoDesglose.Add(pedidoDesglose);
                }
                insertaPedido(pedidoClienteConsultaDatosModel);
            }
        }

        private void PickerGasto_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void ExpedientesListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ItemProductoRegistro item = e.Item as ItemProductoRegistro;
            itemsProductoRegistro.Remove(item);
            productoRegistradoLabel.Text = "Productos registrados:" + itemsProductoRegistro.Count().ToString();
            // The list view's height changes by 50 per line, shrinking here and growing in
            // btnAgregarProducto, so it tracks the number of rows.
            expedientesListView.HeightRequest = expedientesListView.HeightRequest - 50;
            // ItemsSource is cleared and reassigned because a List<T> raises no change
            // notifications; without this, the view would keep showing the old rows.
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = itemsProductoRegistro;
        }

        private void btnAgregarProducto_clicked(System.Object sender, System.EventArgs e)
        {
            if (PickerProducto.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el producto", "Ok");
                return;
            }
            // An entry that is not a positive integer is rejected.
            if (!int.TryParse(entryCantidad.Text, out int cantidad) || cantidad <= 0)
            {
                DisplayAlert("ERROR", "Introduzca el cantidad", "Ok");
                return;
            }
            ItemProductoRegistro itemActual = new ItemProductoRegistro();
            // The picker index selects the product from itemsProductos. Adding the same product
            // twice creates two separate lines rather than summing their quantities.
            itemActual.idProducto = itemsProductos[PickerProducto.SelectedIndex].Id;
            itemActual.cantidad = cantidad;
            itemActual.nombre = itemsProductos[PickerProducto.SelectedIndex].producto;
            itemsProductoRegistro.Add(itemActual);
            productoRegistradoLabel.Text = "Productos registrados:" + itemsProductoRegistro.Count().ToString();
            expedientesListView.HeightRequest = expedientesListView.HeightRequest + 50;
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = itemsProductoRegistro;


        }
    }
}
