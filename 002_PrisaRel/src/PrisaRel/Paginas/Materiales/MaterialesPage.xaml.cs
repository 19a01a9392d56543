/*
 * Registers a new material item: construction loads material types and suppliers from the server
 * into lists and pickers, and a client search fills a third picker the same way. The register
 * button checks type, serial number and optional price, builds a MaterialesModel and, depending on
 * the conNFC switch, either hands it to the shared HomePage instance for an NFC tag write or posts
 * it straight to the server. Every picker selection becomes an Id by indexing the list that was
 * filled in the same order as the picker's items, so each list and its picker must be rebuilt
 * together. Session state lives in the static LoginPage.usuario, and an Unauthorized reply clears
 * it and replaces the main page with the login page. Server calls block on .Result, and alerts are
 * not awaited, so methods keep running while an alert is on screen.
 */
using PrisaRel.Api;
using PrisaRel.Paginas.Inicio;
using PrisaRelClienteMaterial;
using PrisaRelClientes;
using PrisaRelMateriales;
using PrisaRelMaterialesConsultaDatosModel;
using PrisaRelWAPPProveedores;
using PrisaRelWAPPTipoMaterial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Materiales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialesPage : ContentPage
    {
        #region Propiedades

        /// <summary>
        /// Parsed reply of the initial load. Its tipos and proveedores feed the pickers, and its
        /// material Id is what _registrarClienteMaterial links to the chosen client.
        /// </summary>
        private MaterialesConsultaDatosModel datosMaterial = new MaterialesConsultaDatosModel();

        /// <summary>
        /// Tag identifier: a 14-digit timestamp and the worker id, plus IdNotificacion as a third
        /// dash-separated part once it is rebuilt at registration.
        /// </summary>
        private string idNFC;

        /// <summary>
        /// Must be true for _registrarClienteMaterial to post anything; when false it only shows a
        /// device error.
        /// </summary>
        private bool registrarClienteMaterial;
        private bool nfcRegistrado;
        /// <summary>
        /// Chooses the register path: true hands the material to HomePage for a tag write, false
        /// posts it directly. It starts false and is flipped by Switch_Toggled.
        /// </summary>
        private bool conNFC;

        /// <summary>
        /// Filled in the same order as the items of PickerProveedor and PickerMaterial, so a
        /// picker's SelectedIndex is a valid index here. Both stay empty if the initial load fails.
        /// </summary>
        private List<ItemProveedor> itemsProveedor = new List<ItemProveedor>();
        private List<ItemTipoMaterial> itemsTipoMaterial = new List<ItemTipoMaterial>();

        /// <summary>
        /// Null until the first search. It is rebuilt together with PickerCliente, so that picker's
        /// SelectedIndex indexes both lists.
        /// </summary>
        private List<ClientesModel> clientes;
        private List<ItemCliente> items;

        private bool pregunta;

        #endregion Propiedades

        #region Constructor

        public MaterialesPage()
        {
            InitializeComponent();
            // Order matters: inicializar must fill the lists before inicializarAlmacenes copies
            // their names into the pickers.
            inicializar();
            inicializarAlmacenes();
            // With no logged-in user, the header labels and idNFC stay unset and the HomePage flag
            // is left as it was. In that case inicializar's request has already failed into its
            // catch.
            if (LoginPage.usuario == null)
            {
                return;
            }

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Two-part id at this point; btnRegistrar_clicked replaces it with the three-part form
            // before any registration.
            idNFC = DateTime.Now.ToString("yyyyMMddhhmmss") + "-" + LoginPage.usuario.IdTrabajador.ToString();
            // Shared static flag on HomePage; _registrarClienteMaterial sets it back to false
            // after its tag write.
            HomePage.NFCEscritura = true;
        }

        #endregion Constructor

        #region Metodos_Estandar

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page is shown. An expired token sends the user to login on a
            // fresh NavigationPage; otherwise the refreshed token is stored back on the shared
            // user.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        /// <summary>
        /// Fetches the catalogue with getListaMaterial(0, token), blocking on the reply. On OK it
        /// rebuilds both item lists and clears the form fields.
        /// </summary>
        private void inicializar()
        {
            try
            {
                HttpResponseMessage peticionAcceso = PeticionMaterial.getListaMaterial(0, LoginPage.usuario.Token);

                if (peticionAcceso.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new LoginPage();
                }
                // This starts a new if, so after the Unauthorized branch the status also reaches
                // the final else, throws, and the generic initialisation alert shows as well.
                if (peticionAcceso.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                }
                else if (peticionAcceso.StatusCode == HttpStatusCode.OK)
                {
                    string datos = peticionAcceso.Content.ReadAsStringAsync().Result;
                    datosMaterial = MaterialesConsultaDatosModel.FromJson(datos);

                    itemsTipoMaterial = new List<ItemTipoMaterial>();
                    foreach (WAPPTipoMaterialModel tipo in datosMaterial.tipos)
                    {
                        itemsTipoMaterial.Add(new ItemTipoMaterial { Id = tipo.Id, Nombre = tipo.Nombre });
                    }
                    itemsProveedor = new List<ItemProveedor>();
                    foreach (WAPPProveedorModel p in datosMaterial.proveedores)
                    {
                        itemsProveedor.Add(new ItemProveedor { Id = p.Id, Nombre = p.Nombre });
                    }
                    PickerMaterial.SelectedIndex = -1;
                    entryNSerie.Text = "";
                    PickerProveedor.SelectedIndex = -1;
                    entryPrecio.Text = "";
                }
                else
                {
                    // Any other status is sent to the catch, so it gets the same alert as a
                    // network or parse failure.
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
        }

        /// <summary>
        /// Copies names in list order, which is what lets btnRegistrar_clicked map SelectedIndex
        /// back to an Id. Items are appended without clearing.
        /// </summary>
        private void inicializarAlmacenes()
        {
            foreach (ItemTipoMaterial tipo in itemsTipoMaterial)
            {
                PickerMaterial.Items.Add(tipo.Nombre);
            }
            foreach (ItemProveedor proveedor in itemsProveedor)
            {
                PickerProveedor.Items.Add(proveedor.Nombre);
            }
        }

        /// <summary>
        /// NFC path: nothing is sent to the server here. The material and idNFC are stored on the
        /// HomePage instance, and after the user confirms, HomePage.Publish is awaited with a
        /// WellKnown NDEF record type.
        /// </summary>
        private void insertaMaterial(MaterialesModel material)
        {
            HomePage.homePage.idNFC = this.idNFC;
            HomePage.homePage.material = material;

            // Runs on the UI thread so the alert can be awaited before Publish starts; the method
            // itself returns at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Información", "Pulse OK y acerque el \ndispositivo al chip NFC", "OK");

                await HomePage.Publish(Plugin.NFC.NFCNdefTypeFormat.WellKnown);
            });
        }

        /// <summary>
        /// Direct path: posts the material and blocks until the reply arrives.
        /// </summary>
        private void insertarMaterialSinNFC(MaterialesModel material)
        {
            try
            {
                HttpResponseMessage peticionAcceso = PeticionMaterial.insertaMaterial(material, LoginPage.usuario.Token);

                // As in inicializar, Unauthorized also falls through to the final else, so the
                // generic registration error follows the session alert.
                if (peticionAcceso.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new LoginPage();
                }
                if (peticionAcceso.StatusCode == HttpStatusCode.NotFound)
                {
                    string answear = peticionAcceso.Content.ReadAsStringAsync().Result; ;
                    DisplayAlert("ERROR", "Error al registrar el material", "OK");
                }
                else if (peticionAcceso.StatusCode == HttpStatusCode.OK)
                {
                    string respuestadatos = peticionAcceso.Content.ReadAsStringAsync().Result;
                    MaterialesModel mat = MaterialesModel.FromJson(respuestadatos);
                    DisplayAlert("Información", "Material registrado correctamente en el servidor", "OK");
                    material = null;
                    // Success replaces the whole main page with MenuPage rather than popping, so
                    // this page leaves the navigation stack.
                    Application.Current.MainPage = new MenuPage();
                }
                else if (peticionAcceso.StatusCode == HttpStatusCode.Conflict)
                {
                    string respuestadatos = peticionAcceso.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", respuestadatos, "OK");
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al registrar el material", "Ok");
            }
        }

        #endregion Metodos_Estandar

        #region Botones_Eventos

        /// <summary>
        /// Checks in order and stops at the first failure: a material type is chosen, the serial
        /// number is non-empty, and the price is either blank or parses as a double. For example,
        /// "abc" is rejected, while a blank price passes and leaves Precio unset.
        /// </summary>
        private void btnRegistrar_clicked(object sender, EventArgs e)
        {
            if (PickerMaterial.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el tipo de material", "Ok");
            }
            else if (entryNSerie.Text == "" || string.IsNullOrEmpty(entryNSerie.Text))
            {
                DisplayAlert("ERROR", "Introduzca el número de serie", "Ok");
            }
            else if (!string.IsNullOrEmpty(entryPrecio.Text) && !double.TryParse(entryPrecio.Text, out _))
            {
                DisplayAlert("ERROR", "Introduzca el precio", "Ok");
            }
            else
            {
                // Rebuilt on each press, so each registration gets a fresh timestamped id with
                // IdNotificacion as its third part.
                idNFC = DateTime.Now.ToString("yyyyMMddhhmmss") + "-" + LoginPage.usuario.IdTrabajador.ToString() + "-" + LoginPage.usuario.IdNotificacion
                   .ToString();

                // With no client, the user must confirm first. The material is built only inside
                // the dialog's continuation, so it reads the controls as they are when the user
                // answers.
                if (PickerCliente.SelectedIndex == -1)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        bool answer = await DisplayAlert("Información", "El material no tiene cliente asignado\n" +
                "¿Desea registrar el material?", "Si", "No");
                        if (answer)
                        {
                            MaterialesModel material = new MaterialesModel();
                            material.IdTipoMaterial = itemsTipoMaterial[PickerMaterial.SelectedIndex].Id;
                            material.NSerie = entryNSerie.Text;
                            // An EntryFecha equal to the compared sentinel date counts as no
                            // purchase date, so FechaCompra is sent as null.
                            if (EntryFecha.Date.ToString("dd-MM-yyyy") != "01-01-2001")
                            {
                                material.FechaCompra = EntryFecha.Date;
                            }
                            else
                            {
                                material.FechaCompra = null;
                            }

                            if (!string.IsNullOrEmpty(entryPrecio.Text))
                            {
                                material.Precio = Convert.ToDouble(entryPrecio.Text);
                            }
                            else
                            {
                                material.IdProveedor = null;
                            }

                            // IdProveedor ends up decided by the supplier picker alone, because
                            // this overwrites whatever the price check above assigned.
                            if (PickerProveedor.SelectedIndex != -1)
                            {
                                material.IdProveedor = itemsProveedor[PickerProveedor.SelectedIndex].Id;
                            }
                            else
                            {
                                material.IdProveedor = null;
                            }

                            if (!string.IsNullOrEmpty(entryPrecio.Text))
                            {
                                material.Precio = Convert.ToDouble(entryPrecio.Text);
                            }

                            material.IdEstadoMaterial = 1;
                            material.IdNFC = idNFC;
                            material.FechaAlta = DateTime.Now;
                            material.IdEmpleadoAlta = LoginPage.usuario.IdTrabajador;

                            // conNFC picks the tag write or the direct post, and both receive the
                            // same model.
                            if (conNFC)
                            {
                                insertaMaterial(material);
                            }
                            else
                            {
                                insertarMaterialSinNFC(material);
                            }
                        }
                    });
                }
                else
                {
                    // Client path: the same fields as above plus IdClienteActual, taken from
                    // clientes at the picker index. buscarClientes builds clientes and the
                    // PickerCliente items together, so the index matches.
                    MaterialesModel material = new MaterialesModel();
                    material.IdTipoMaterial = itemsTipoMaterial[PickerMaterial.SelectedIndex].Id;
                    material.NSerie = entryNSerie.Text;
                    if (EntryFecha.Date.ToString("dd-MM-yyyy") != "01-01-2001")
                    {
                        material.FechaCompra = EntryFecha.Date;
                    }
                    else
                    {
                        material.FechaCompra = null;
                    }

                    if (!string.IsNullOrEmpty(entryPrecio.Text))
                    {
                        material.Precio = Convert.ToDouble(entryPrecio.Text);
                    }
                    else
                    {
                        material.IdProveedor = null;
                    }

                    if (PickerProveedor.SelectedIndex != -1)
                    {
                        material.IdProveedor = itemsProveedor[PickerProveedor.SelectedIndex].Id;
                    }
                    else
                    {
                        material.IdProveedor = null;
                    }

                    if (!string.IsNullOrEmpty(entryPrecio.Text))
                    {
                        material.Precio = Convert.ToDouble(entryPrecio.Text);
                    }

                    material.IdEstadoMaterial = 1;
                    material.IdNFC = idNFC;
                    material.IdClienteActual = clientes[PickerCliente.SelectedIndex].Id;
                    material.FechaAlta = DateTime.Now;
                    material.IdEmpleadoAlta = LoginPage.usuario.IdTrabajador;

                    if (conNFC)
                    {
                        insertaMaterial(material);
                    }
                    else
                    {
                        insertarMaterialSinNFC(material);
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates idNFC in the same three-part format as btnRegistrar_clicked and reports
        /// true.
        /// </summary>
        private bool registrarNFC()
        {
            idNFC = DateTime.Now.ToString("yyyyMMddhhmmss") + "-" + LoginPage.usuario.IdTrabajador.ToString() +
                        "-" + LoginPage.usuario.IdNotificacion
                        .ToString();
            try
            {
                return true;
            }
            catch (Exception error)
            {
                DisplayAlert("Error", error.Message, "OK");
                return false;
            }
        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // All spaces are removed, not just trimmed, and the result is written back to the bar:
            // "el sol" is searched as "elsol".
            remolqueSBar.Text = remolqueSBar.Text.Replace(" ", string.Empty);
            buscarClientes(remolqueSBar.Text);
        }

        #endregion Botones_Eventos

        #region Metodos_Funciones

        /// <summary>
        /// Replaces the client results with the server's matches for nombre.
        /// </summary>
        private void buscarClientes(string nombre)
        {
            try
            {
                HttpResponseMessage peticionAcceso = PeticionClientes.getListaClientes(nombre, LoginPage.usuario.Token);

                if (peticionAcceso.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                // Unauthorized also reaches the last else below, which only shows the no-results
                // alert and keeps the previous lists.
                if (peticionAcceso.StatusCode == HttpStatusCode.NotFound)
                {
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "Ok");
                    // NotFound empties both lists and the picker, so a later client index cannot
                    // point at results from an earlier search.
                    clientes = new List<ClientesModel>();
                    items = new List<ItemCliente>();
                    PickerCliente.Items.Clear();
                }
                else if (peticionAcceso.StatusCode == HttpStatusCode.OK)
                {
                    string datos = peticionAcceso.Content.ReadAsStringAsync().Result;
                    // Items and picker entries are appended in the order of clientes, so index i
                    // of PickerCliente, items and clientes all point to the same client.
                    clientes = ClientesModel.FromJson(datos).ToList();
                    items = new List<ItemCliente>();
                    PickerCliente.Items.Clear();

                    foreach (ClientesModel cliente in clientes)
                    {
                        // EstadoAbrv is the first character of Estado's text, so "Activo" gives
                        // "A". If that text is empty, Substring throws and the catch below empties
                        // the results.
                        items.Add(new ItemCliente
                        {
                            Id = cliente.Id,
                            Nombre = cliente.Nombre,
                            Poblacion = cliente.Poblacion,
                            Estado = cliente.Estado,
                            EstadoAbrv = cliente.Estado.ToString().Substring(0, 1),
                            TipoCliente = cliente.TipoCliente
                        });
                        PickerCliente.Items.Add(cliente.Nombre);
                    }
                }
                else
                {
                    // Any other status keeps the previous results and picker entries.
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "OK");
                }
            }
            catch (Exception)
            {
                // Any failure, including parsing, clears all results so no selection from an
                // earlier search survives.
                clientes = new List<ClientesModel>();
                items = new List<ItemCliente>();
                PickerCliente.Items.Clear();
                DisplayAlert("Información", "Error en la busqueda", "OK");
            }
        }

        /// <summary>
        /// Links the material Id from the initial load to the selected client, then writes the tag.
        /// It needs a selected client and registrarClienteMaterial set to true.
        /// </summary>
        private void _registrarClienteMaterial()
        {
            if (PickerCliente.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione un cliente válido", "OK");
            }
            else
            {
                if (registrarClienteMaterial)
                {
                    try
                    {
                        ClientesMaterialModel cm = new ClientesMaterialModel();
                        // Uses items rather than clientes; both hold the same Ids in the same
                        // order.
                        cm.IdCliente = items[PickerCliente.SelectedIndex].Id;
                        cm.ContratoDeposito = false;
                        // A fresh delivery: dated now, not under a deposit contract, and with no
                        // withdrawal date or withdrawing employee.
                        cm.FechaEntrega = DateTime.Now;
                        cm.FechaRetiro = null;
                        cm.IdEmpleadoEntrega = LoginPage.usuario.IdTrabajador;
                        // If the initial load returned no material, this throws and the outer
                        // catch shows the exception message.
                        cm.IdMaterial = datosMaterial.material.Id;
                        cm.IdEmpleadoRetira = null;

                        try
                        {
                            HttpResponseMessage peticionAcceso = PeticionClienteMaterial.insertaClienteMaterial(cm, LoginPage.usuario.Token);

                            if (peticionAcceso.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                                LoginPage.usuario = null;
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                            // Unauthorized falls through to the final else here as well, ending
                            // with the not-registered alert.
                            if (peticionAcceso.StatusCode == HttpStatusCode.NotFound)
                            {
                                DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                            }
                            else if (peticionAcceso.StatusCode == HttpStatusCode.OK)
                            {
                                HomePage.homePage.idNFC = this.idNFC;

                                // Each step is awaited in turn: prompt, tag write, confirmation,
                                // clearing HomePage.NFCEscritura, and finally popping to the root
                                // page.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert("Información", "Acerque el dispositivo al chip NFC\n" +
                                        " y pulse OK para continuar", "OK");
                                    await HomePage.Publish(Plugin.NFC.NFCNdefTypeFormat.WellKnown);
                                    await DisplayAlert("Información", "Material registrado correctamente", "OK");
                                    HomePage.NFCEscritura = false;
                                    await Navigation.PopToRootAsync(true);
                                });
                            }
                            else
                            {
                                DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                            }
                        }
                        catch (Exception)
                        {
                            DisplayAlert("Error", "No se ha registrado el material en el cliente", "Ok");
                        }
                    }
                    catch (Exception error)
                    {
                        DisplayAlert("Error", error.Message, "OK");
                    }
                }
                else
                {
                    DisplayAlert("ERROR", "Error al registrar el dispoditivo.", "OK");
                }
            }
        }

        /// <summary>
        /// Flips conNFC on every toggle instead of reading e.Value. The label names the mode now
        /// active: going from false gives true and "Registro CON chip".
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (conNFC)
            {
                LabelSwitch.Text = "Registro SIN chip";
                conNFC = false;
            }
            else
            {
                LabelSwitch.Text = "Registro CON chip";
                conNFC = true;
            }
        }

        #endregion Metodos_Funciones
    }
}
