/*
 * Shows the logged-in employee's expense entries for their work date, lets them add a new one, and
 * deletes one when its row is tapped. The constructor loads expenses and expense types from the
 * API through inicializar, fills the type picker from itemsTipoGasto, then shows the user's
 * details and limits the date picker. A new expense goes from btnRegistrar_clicked to
 * insertaGasto, and a successful insert or delete calls inicializar again, which rebuilds the
 * lists and rebinds the ListView through refrescarViewGastos. Every request reads the session from
 * the static LoginPage.usuario and sends its token, and a 401 clears that user and replaces the
 * main page with the login page.
 */
using PrisaRelGastoConsultaDatosModel;
using PrisaRelGastos;
using PrisaRelWAPPGastos;
using PrisaRelWAPPTipoGasto;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Gastos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GastosPage : ContentPage
    {
        /// <summary>
        /// Rows bound to the ListView; each load replaces the list rather than changing it, so
        /// refrescarViewGastos must rebind after every load.
        /// </summary>
        List<ItemGastos> itemsGastos;
        /// <summary>
        /// Expense types in API order; PickerGasto indexes point straight into this list, because
        /// inicializarAlmacenes adds the type names in the same order.
        /// </summary>
        List<ItemTipoGasto> itemsTipoGasto;
        private GastoConsultaDatosModel datosGastos = new GastoConsultaDatosModel();
        private Boolean pregunta;
        #region Constructor
        public GastosPage()
        {
            InitializeComponent();
            // inicializar must run before inicializarAlmacenes, which reads the itemsTipoGasto it
            // fills; if the first load fails, the list stays null and the picker stays empty.
            inicializar();
            inicializarAlmacenes();
            if (LoginPage.usuario == null)
            {
                return;
            }

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;

            // Allows the work date and the two days before it: with a work date on day 10, days 8
            // to 10 can be picked.
            PickerFecha.MinimumDate = LoginPage.usuario.FechaTrabajo.AddDays(-2);
            PickerFecha.MaximumDate = LoginPage.usuario.FechaTrabajo;

        }
        #endregion
        #region Metodos

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Checked each time the page appears: an expired token sends the app to a new login
            // page inside a NavigationPage, otherwise the stored token is replaced by a refreshed
            // one.
            if (!PrisaRel.Api.TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
                LoginPage.usuario = null;
            }
            else
            {
                LoginPage.usuario.Token = PrisaRel.Api.TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }
        /// <summary>
        /// Carga datos de gastos
        /// </summary>
        private void inicializar()
        {
            HttpResponseMessage respuesta;

            try
            {
                // Blocking call on the UI thread; a single response carries both the expenses for
                // the work date and the available expense types.
                respuesta = PrisaRel.Api.PeticionGastos.getListaGastos(LoginPage.usuario.FechaTrabajo, LoginPage.usuario.Token);


                // Not chained to the checks below, so a 401 also reaches the final else, throws
                // and shows the generic load error after the session alert.
                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                }
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {

                    DisplayAlert("Error", "No hay clientes para esa busqueda", "Ok");
                    // Empty lists keep the ListView and the picker usable when the API has nothing
                    // for the date.
                    itemsGastos = new List<ItemGastos>();

                    itemsTipoGasto = new List<ItemTipoGasto>();
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    // .Result waits synchronously for the response body.
                    var content = respuesta.Content.ReadAsStringAsync().Result;

                    datosGastos = GastoConsultaDatosModel.FromJson(content);

                    itemsGastos = new List<ItemGastos>();
                    // Running sum of all prices shown under the list: prices 12.5 and 7.5 give 20,
                    // displayed as "20€" in the current culture's number format.
                    double total = 0;
                    foreach (var item in datosGastos.gastos)
                    {

                        total = total + item.Precio;
                        itemsGastos.Add(new ItemGastos
                        {
                            Gasto = item.Gasto,
                            Nombre = item.Nombre,
                            Apellidos = item.Apellidos,
                            Id = item.Id,
                            IdTipoGasto = item.IdTipoGasto,
                            Precio = item.Precio,
                            Fecha = item.Fecha,
                            IdEmpleado = item.IdEmpleado,
                            Observaciones = item.Observaciones,
                            IdVehiculo = item.IdVehiculo,
                            Kilometros = item.Kilometros,
                            FechaAlta = item.FechaAlta,
                            Vehiculo = item.Vehiculo
                        });

                    }

                    itemsTipoGasto = new List<ItemTipoGasto>();

                    foreach (var item in datosGastos.tipos)
                    {

                        itemsTipoGasto.Add(new ItemTipoGasto
                        {
                            Id = item.Id,
                            Nombre = item.Nombre,
                            Precio = item.Precio
                        });

                    }


                    lblTotal.Text = total.ToString() + "€";

                    // Clears the form after a successful load, which also follows each successful
                    // insert, so a saved expense leaves the inputs empty.
                    PickerGasto.SelectedIndex = -1;
                    this.entryCantidad.Text = "";
                    this.entryKilometros.Text = "";
                    this.entryObservaciones.Text = "";
                }
                else
                {
                    throw new Exception();
                }

            }
            catch (Exception)
            {
                // Only the expense list is reset; itemsTipoGasto keeps what the last successful
                // load left, which is null if the first load fails.
                itemsGastos = new List<ItemGastos>();

                DisplayAlert("Error", "Error al inicializar los datos", "Ok");

            }
            finally
            {
                // Runs on every outcome, so the ListView always shows the current itemsGastos,
                // including the empty lists set above.
                refrescarViewGastos();
            }
        }
        private void inicializarAlmacenes()
        {
            // Null when the first load threw before the types were read.
            if (itemsTipoGasto == null)
            {
                return;
            }

            foreach (var item in itemsTipoGasto)
            {
                PickerGasto.Items.Add(item.Nombre);
            }
        }
        /// <summary>
        /// Deletes the expense by id and reports the result in alerts. On 200 it reloads the data;
        /// on any status other than 404 or 200 it throws into the catch, which shows an error and
        /// rebinds the current list.
        /// </summary>
        private async void eliminarStock(int id)
        {
            try
            {
                HttpResponseMessage respuesta = PrisaRel.Api.PeticionGastos.deleteGasto(id, LoginPage.usuario.Token);

                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                }
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    await DisplayAlert("Error", "No hay gastos para ese identificador", "Ok");
                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    await DisplayAlert("Eliminar venta", "Gasto eliminado correctamente", "Ok");
                    inicializar();

                }
                else
                {
                    throw new Exception();
                }

            }
            catch (Exception e)
            {
                await DisplayAlert("Error", "Error al eliminar el gasto", "Ok");
                refrescarViewGastos();
            }
        }
        /// <summary>
        /// Posts the new expense. On 200 it reloads everything, on 404 it reports that there is no
        /// stock, and on 409 it shows the server's body text as the message. Any other status,
        /// including a 401 after the session alert, shows a generic error.
        /// </summary>
        private void insertaGasto(GastosModel gasto)
        {

            try
            {
                HttpResponseMessage respuesta = PrisaRel.Api.PeticionGastos.insertaGasto(gasto, LoginPage.usuario.Token);

                if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new LoginPage();
                }
                if (respuesta.StatusCode == HttpStatusCode.NotFound)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", "No hay stock disponible en ese almacén", "OK");

                }
                else if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    inicializar();
                }
                else if (respuesta.StatusCode == HttpStatusCode.Conflict)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    DisplayAlert("ERROR", content, "OK");
                }
                else
                {
                    throw new Exception();
                }

            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al registrar el gasto", "Ok");
            }
        }

        #endregion
        #region Envetos
        private async void TraspasosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only ItemGastos rows trigger the delete prompt.
            ItemGastos gastoSeleccionado = e.Item as ItemGastos;

            if (gastoSeleccionado != null)
            {

                bool answer = await DisplayAlert("Eliminar", "¿Desea eliminar el gasto?", "Si", "No");
                if (answer)
                {
                    try
                    {
                        // The delete request finishes synchronously before eliminarStock returns
                        // at its first awaited alert, so the inicializar call here already sees
                        // the deletion.
                        eliminarStock(gastoSeleccionado.Id);
                        inicializar();
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
                    }
                    finally
                    {
                        // Clearing the selection lets the same row be tapped again.
                        gastosListView.SelectedItem = null;

                    }

                }

            }


        }
        /// <summary>
        /// Refrescar datos del ListView
        /// </summary>
        private void refrescarViewGastos()
        {
            // List<T> raises no change notifications, so setting the source to null first forces
            // the ListView to read the list again, even when it is the same list object.
            gastosListView.ItemsSource = null;
            gastosListView.ItemsSource = itemsGastos;
        }
        #endregion
        private void btnRegistrar_clicked(object sender, EventArgs e)
        {
            #region Validacion de datos
            // -1 means no type has been chosen; the index is used later to look up itemsTipoGasto
            // directly.
            if (PickerGasto.SelectedIndex == -1)
            {
                DisplayAlert("ERROR", "Seleccione el tipo de gasto", "Ok");
                return;
            }

            // Only the exact text "0" is rejected here; values like "0.0" pass, and TryParse below
            // checks only that the text is numeric.
            if (this.entryCantidad.Text == "0" || string.IsNullOrEmpty(this.entryCantidad.Text))
            {
                DisplayAlert("ERROR", "Introduzca el precio", "Ok");
                return;
            }
            // Kilometres are required only while gridKM is visible, which is the case for the type
            // whose Id is 2.
            if (gridKM.IsVisible && string.IsNullOrEmpty(this.entryKilometros.Text))
            {
                DisplayAlert("ERROR", "Introduzca los kilómetros", "Ok");
                return;
            }

            #endregion

            GastosModel nuevoGasto = new GastosModel();

            nuevoGasto.IdEmpleado = LoginPage.usuario.IdTrabajador;
            // FechaAlta records when the entry was made; Fecha is the expense date chosen in the
            // picker, within the range set in the constructor.
            nuevoGasto.FechaAlta = DateTime.Now;
            nuevoGasto.Fecha = PickerFecha.Date;
            nuevoGasto.IdTipoGasto = itemsTipoGasto[PickerGasto.SelectedIndex].Id;
            double precio;
            // Parsed with the current culture, so the decimal separator follows the device
            // settings.
            if (!double.TryParse(this.entryCantidad.Text, out precio))
            {
                DisplayAlert("ERROR", "Introduzca el precio", "Ok");
                return;
            }
            nuevoGasto.Precio = precio;
            nuevoGasto.Observaciones = this.entryObservaciones.Text;
            nuevoGasto.GastoEmpleado = true;
            if (gridKM.IsVisible)
            {
                int kilometros;
                if (!int.TryParse(this.entryKilometros.Text, out kilometros))
                {
                    DisplayAlert("ERROR", "Introduzca los kilómetros", "Ok");
                    return;
                }
                nuevoGasto.Kilometros = kilometros;
                // The vehicle id comes from the user's IdAlmacen, the same record whose Almacen
                // value the constructor shows as the vehicle number.
                nuevoGasto.IdVehiculo = LoginPage.usuario.IdAlmacen;
            }

            insertaGasto(nuevoGasto);

        }

        private void PickerGasto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PickerGasto.SelectedIndex >= 0)
            {
                // The type with Id 2 is the only one that shows the kilometres grid; the reset to
                // -1 after a reload leaves the grid as it was.
                if (itemsTipoGasto[PickerGasto.SelectedIndex].Id == 2)
                {
                    gridKM.IsVisible = true;
                }
                else
                {
                    gridKM.IsVisible = false;
                }
            }
        }
    }
}
