/*
 * Shows a material found by its NFC tag and offers the actions that fit its state. The constructor
 * starts an unawaited lookup that sends the tag, the worker and the current location to the API.
 * The response fills the labels and stores the material in datosMaterial, and the page then shows
 * either the client actions or the assign action. The handlers read that stored material and
 * LoginPage.usuario to sell, withdraw, assign to a searched client, or register a visit. Most
 * successes return to the navigation root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using PrisaRel.Api;
using PrisaRel.Paginas.Clientes;
using PrisaRelAccionesTrabajador;
using PrisaRelClienteMaterial;
using PrisaRelClientes;
using PrisaRelWAPPMateriales;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.InformacionNFC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoNFCPage : ContentPage
    {
        /// <summary>
        /// Material identifier field; the code in this class never reads or writes it.
        /// </summary>
        private int idMaterial;
        /// <summary>
        /// Client id, copied from the loaded material only when the material has a client; until
        /// then it holds the int default of 0. BtnRegistrarVisita_Clicked passes it on.
        /// </summary>
        private int idCliente;
        private string idNFC;
        /// <summary>
        /// Starts as an empty model and is replaced once the material lookup returns OK; the sale,
        /// withdraw and assign handlers read it.
        /// </summary>
        private WAPPMaterialesModel datosMaterial = new WAPPMaterialesModel();
        /// <summary>
        /// Last client search result. It is rebuilt on each search and reset to an empty list on
        /// NotFound or on an exception.
        /// </summary>
        private List<ClientesModel> clientes;
        /// <summary>
        /// Built in the same loop, and in the same order, as the picker entries, so the picker
        /// index i refers to items[i].
        /// </summary>
        private List<ItemCliente> items;
        public InfoNFCPage(string _idNFC)
        {
            InitializeComponent();
            this.idNFC = _idNFC;
            // inicializar is async void and is not awaited, so the labels below are set before the
            // material data arrives.
            inicializar();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.IsVisible = false;

        }
        /// <summary>
        /// Runs each time the page is shown. It checks the stored session token before the user can
        /// act.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                //Pide logearse
                LoginPage.usuario = null;
                // An expired token clears the session and replaces the whole navigation stack with
                // a new login page.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // A valid token is swapped for the refreshed one that TokenHandler returns, so
                // later requests from this page use it.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private async void inicializar()
        {
            //Cojo localización actual
            // The location lookup runs inside this try, so a failure there is handled by the
            // catch below.
            try
            {
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
                // The request carries the location, the tag and the worker; when the material has
                // a client, the server response is taken as the registered visit (see the alert
                // below).
                var respuesta = PeticionMaterial.getMaterialNFC(idNFC, LoginPage.usuario.IdTrabajador, location, LoginPage.usuario.Token);

                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    // Unlike the other expiry branches, this one sets the login page as the root
                    // without wrapping it in a NavigationPage.
                    Application.Current.MainPage = new LoginPage();
                    return;
                }

                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "No hay materiales para esa busqueda", "Ok");
                    await this.Navigation.PopToRootAsync(true);

                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    datosMaterial = WAPPMaterialesModel.FromJson1(content);
                    // A non-null IdCliente means the material is already placed at a client.
                    if (datosMaterial.IdCliente != null)
                    {
                        await DisplayAlert("Información", "Se ha registrado la visita correctamente", "Ok");
                    }
                    lblDatosTipoMaterial.Text = datosMaterial.TipoMaterial;
                    lblDatosIdNSerie.Text = datosMaterial.NSerie;
                    lblDatosIdNFC.Text = datosMaterial.IdNFC;
                    lblDatosCliente.Text = datosMaterial.Nombre;

                    if (datosMaterial.IdCliente != null)
                    {
                        // The cast is safe here because the null check above passed; this is the
                        // only place the field is set.
                        idCliente = (int)datosMaterial.IdCliente;
                        GridCliente.IsVisible = true;
                        btnRegistrarVenta.IsVisible = true;
                        btnRetirarMaterial.IsVisible = true;
                        // With a client, the sale and withdraw buttons are shown and assigning is
                        // hidden; without one, only assigning is offered.
                        btnAsignar.IsVisible = false;
                    }
                    else
                    {
                        GridCliente.IsVisible = false;
                        btnRegistrarVenta.IsVisible = false;
                        btnRetirarMaterial.IsVisible = false;
                        btnAsignar.IsVisible = true;
                        
                    }
                }
                else
                {
                    // Any status other than 401, 404 or 200 falls into the catch below, which
                    // shows the generic error and returns to the root.
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", "Error al inicializar los datos", "Ok");
                await Navigation.PopToRootAsync(true);
            }
        }
        /// <summary>
        /// Only visible when the material has a client, so the IdCliente cast below has a value.
        /// </summary>
        private void BtnRegistrarVenta_Clicked(object sender, EventArgs e)
        {

            AccionesTrabajadorModel modelo = new AccionesTrabajadorModel();
            // Id, IdAccion and IdFlujo are fixed values that describe the sale action passed to
            // ClientePage.
            modelo.Id = 3;
            modelo.IdAccion = 3;
            modelo.IdFlujo = 2;
            modelo.Descripcion = "Venta";
            modelo.Activo = true;
            modelo.ActivoAccionTrabajador = true;
            modelo.IdTrabajador = LoginPage.usuario.IdTrabajador;

            // The page is pushed without awaiting, so the handler returns right away.
            this.Navigation.PushAsync(new ClientePage((int)datosMaterial.IdCliente, modelo, "0"));
        }

        private void BtnRetirarMaterial_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Sends the client-material link id, the worker and the current time to mark the
                // item as withdrawn. The cast depends on the loaded material having
                // IdClienteMaterial.
                HttpResponseMessage respuesta = PeticionClienteMaterial.actualizarRetiroCongelador((int)datosMaterial.IdClienteMaterial, LoginPage.usuario.IdTrabajador, DateTime.Now, LoginPage.usuario.Token);
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    var result = respuesta.Content.ReadAsStringAsync().Result;
                    this.DisplayAlert("ERROR", "Error al registrar el material", "OK");
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    var result = respuesta.Content.ReadAsStringAsync().Result;
                    this.DisplayAlert("Información", "Material retirado correctamente", "OK");
                    this.Navigation.PopToRootAsync(true);
                }
                else if (respuesta.StatusCode == HttpStatusCode.Conflict)
                {
                    var result = respuesta.Content.ReadAsStringAsync().Result;
                    // On 409 the response body itself is shown to the user as the error text.
                    this.DisplayAlert("ERROR", result, "OK");
                }
                else
                {
                    // Any other status is turned into an exception so the catch shows its message.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                this.DisplayAlert("Error", ex.Message, "OK");
            }

        }

        private void BtnAsignar_Clicked(object sender, EventArgs e)
        {
            // Only reveals the client search area; no request is made until a search is run.
            StackCliente.IsVisible = true;
        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Spaces are removed before searching, and the cleaned text is also written back to
            // the search bar.
            remolqueSBar.Text = remolqueSBar.Text.Replace(" ", string.Empty);
            buscarClientes(remolqueSBar.Text);
        }
        private void buscarClientes(string nombre)
        {
            try
            {
                // Runs synchronously on the UI thread; the page waits until the response arrives.
                var respuesta = PeticionClientes.getListaClientes(nombre, LoginPage.usuario.Token);

                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }

                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    this.DisplayAlert("Información", "No hay clientes para esa busqueda", "Ok");
                    clientes = new List<ClientesModel>();
                    items = new List<ItemCliente>();
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    clientes = ClientesModel.FromJson(content).ToList();

                    items = new List<ItemCliente>();
                    // The picker is cleared so that its entries and items stay index-aligned with
                    // the new result.
                    PickerCliente.Items.Clear();
                    foreach (var item in clientes)
                    {
                        items.Add(new ItemCliente
                        {
                            Id = item.Id,
                            Nombre = item.Nombre,
                            Poblacion = item.Poblacion,
                            Estado = item.Estado,
                            EstadoAbrv = item.Estado.ToString().Substring(0, 1),
                            TipoCliente = item.TipoCliente
                        });
                        PickerCliente.Items.Add(item.Nombre);
                    }
                }
                else
                {
                    // Other statuses keep the previous lists and picker contents and show the same
                    // message as NotFound.
                    this.DisplayAlert("Información", "No hay clientes para esa busqueda", "OK");
                }
            }
            catch (Exception e)
            {
                clientes = new List<ClientesModel>();
                items = new List<ItemCliente>();
                this.DisplayAlert("Información", "Error en la busqueda", "OK");
            }
        }

        private void BtnNFCClinete_Clicked(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no client has been picked, including before any search.
            if(PickerCliente.SelectedIndex == -1)
            {
                this.DisplayAlert("ERROR", "Seleccione un cliente válido", "OK");
            }
            else
            {
                try
                {
                    ClientesMaterialModel cliente = new ClientesMaterialModel();
                    // Relies on the items and picker alignment set up in buscarClientes to map the
                    // selection to a client id.
                    cliente.IdCliente = items[PickerCliente.SelectedIndex].Id;
                    cliente.ContratoDeposito = false;
                    // A new assignment is stored as delivered now by this worker, with no
                    // withdrawal date or withdrawing employee.
                    cliente.FechaEntrega = DateTime.Now;
                    cliente.FechaRetiro = null;
                    cliente.IdEmpleadoEntrega = LoginPage.usuario.IdTrabajador;
                    cliente.IdMaterial = datosMaterial.Id;
                    cliente.IdEmpleadoRetira = null;
                    try
                    {
                        // The inner try covers only the request, so its failures show the fixed
                        // assignment message. Failures while building the model reach the outer
                        // catch and show the exception text instead.
                        var respuesta = PeticionClienteMaterial.insertaClienteMaterial(cliente, LoginPage.usuario.Token);

                        if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            this.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                            LoginPage.usuario = null;
                            Application.Current.MainPage = new NavigationPage(new LoginPage());
                        }

                        if (respuesta.StatusCode == HttpStatusCode.NotFound)
                        {
                            this.DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                        }
                        else if (respuesta.StatusCode == HttpStatusCode.OK)
                        {
                            var content = respuesta.Content.ReadAsStringAsync().Result;
                            this.DisplayAlert("Información", "Material asignado correctamente", "OK");
                            // The alert is not awaited, so navigation back to the root starts at
                            // once.
                            this.Navigation.PopToRootAsync(true);
                        }
                        else
                        {
                            this.DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        this.DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                    }
                }
                catch (Exception ex)
                {
                    this.DisplayAlert("Error", ex.Message, "OK");
                }
            }

        }

        private void BtnRegistrarVisita_Clicked(object sender, EventArgs e)
        {
            registrarVisita(idCliente);
        }

        /// <summary>
        /// The parameter shadows the field of the same name; the caller passes the field value.
        /// </summary>
        private async void registrarVisita(int idCliente)
        {
            Location location = null;
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Best);
                location = await Geolocation.GetLocationAsync(request);
            }
            catch (Exception e)
            {
                // If the location can't be read, location stays null, so the block below is
                // skipped and no visit is sent.
                await this.DisplayAlert("ERROR", "No hay acceso a la ubicación del dispositivo.\nActive la ubicación para realizar la venta.", "Cerrar");
            }
            if (location != null)
            {
                try
                {
                    // Registers the visit for the client at the device position, on behalf of the
                    // logged-in worker.
                    HttpResponseMessage respuesta = PeticionClientesVisitas.registrarClientevisita(idCliente, LoginPage.usuario.IdTrabajador, location, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await this.DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }

                    if (respuesta.StatusCode == HttpStatusCode.NotFound)
                    {
                        await this.DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                        return;
                    }
                    else if (respuesta.StatusCode == HttpStatusCode.OK)
                    {
                        await this.DisplayAlert("Informacion", "Visita realizada correctamente.", "OK");
                        // A success returns to the root; a failure leaves the user on this page so
                        // they can retry.
                        await this.Navigation.PopToRootAsync(true);
                        return;
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                    }
                }
                catch (Exception e)
                {

                    // Request failures, including ones thrown while reading the response, end here
                    // with the same message as a rejected visit.
                    await this.DisplayAlert("Error", "No se ha registrado la visita", "Ok");
                }
            }
        }
    }
}
