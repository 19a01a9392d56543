/*
 * Shows the logged-in worker's actions in a list and opens the matching page when one is tapped.
 * The constructor fills the header labels from the static LoginPage.usuario and loads the actions
 * synchronously through PeticionAccionesTrabajador. Each action becomes an ItemAccion with a
 * one-letter type and a type description. The full models are kept next to the display rows so
 * that a tap can find its model by IdAccion. OnAppearing checks the token each time the page
 * appears, then either refreshes it or returns to login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaRel.Api;
using PrisaRel.Paginas.Clientes;
using PrisaRel.Paginas.Entrada;
using PrisaRel.Paginas.Traspasos;
using PrisaRelAccionesTrabajador;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Acciones
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccionesListViewPage : ContentPage
    {
        /// <summary>
        /// Full models used for the tap lookup; items holds one display row per model, built in the
        /// same order.
        /// </summary>
        private List<AccionesTrabajadorModel> acciones;
        private List<ItemAccion> items;
        /// <summary>
        /// Static, so the last tapped id is kept at type level and overwritten on every tap.
        /// </summary>
        public static int idAccion;

        public AccionesListViewPage()
        {
            InitializeComponent();

            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // Runs inside the constructor, so LoginPage.usuario must already be set; the request
            // blocks until the response arrives.
            buscarAcciones(LoginPage.usuario.IdTrabajador);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An expired token clears the session and makes a new login page the root; the return
            // skips the refresh, which would need the user just cleared.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            // A still-active token is swapped for the refreshed value returned by TokenHandler.
            LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);

        }

        private void buscarAcciones(int idEmpleado)
        {
            try
            {
                var response = PeticionAccionesTrabajador.getListaAccionesTrabajador(idEmpleado, LoginPage.usuario.Token);

                // A 401 means the session has expired, so the user is cleared and login becomes
                // the root page.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }

                // A 404 is treated as having no actions: both lists are reset so the finally block
                // binds an empty source.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay acciones para mostrar", "Ok");
                    acciones = new List<AccionesTrabajadorModel>();
                    items = new List<ItemAccion>();
                }
               else if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Blocks on .Result until the whole body has been read as a string.
                    var result = response.Content.ReadAsStringAsync().Result;

                    //Deserializo el Json en objetos C#
                    acciones = AccionesTrabajadorModel.FromJson(result).ToList();
                    items = new List<ItemAccion>();
                    foreach (var accion in acciones)
                    {
                        var tipo = "";
                        var tipoDescripcion = "";

                        // Maps IdFlujo 1, 2 and 3 to E/Entrada, S/Salida and T/Traspaso; for
                        // example, IdFlujo 2 gives Tipo "S" and TipoDescripcion "Salida". Any
                        // other value leaves both strings empty, but the item is still added.
                        if (accion.IdFlujo == 1)
                        {
                            tipo = "E";
                            tipoDescripcion = "Entrada";
                        }

                        if (accion.IdFlujo == 2)
                        {
                            tipo = "S";
                            tipoDescripcion = "Salida";
                        }

                        if (accion.IdFlujo == 3)
                        {
                            tipo = "T";
                            tipoDescripcion = "Traspaso";
                        }
                        items.Add(new ItemAccion { IdAccion = accion.IdAccion, Descripcion = accion.Descripcion, IdFlujo = accion.IdFlujo, Tipo = tipo,
                            TipoDescripcion = tipoDescripcion
                        });
                    }
                }
                else
                {
                    // Any other status code is sent into the catch block so it is handled like a
                    // failure.
                    throw new Exception();
                }
                
            } catch (Exception ex)
            {
                // Both lists are reset so the list view and later tap lookups see empty
                // collections instead of null or stale data.
                acciones = new List<AccionesTrabajadorModel>();
                items = new List<ItemAccion>();
                DisplayAlert("Error", "Error al inicializar las acciones", "Ok");
            } finally
            {
                // Setting the source to null first makes the ListView rebind even when the same
                // list instance is assigned again.
                expedientesListView.ItemsSource = null;
                expedientesListView.ItemsSource = items;
            }
        }

        void RemolqueSBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
        }


        async void ExpedientesListView_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            try
            {
                idAccion = (e.Item as ItemAccion).IdAccion;

                // If no model has this id, accion is null and the IdFlujo check throws; the catch
                // block handles that.
                var accion = acciones.FirstOrDefault(x => x.IdAccion == idAccion);

                if (accion.IdFlujo == 1)
                    await Navigation.PushAsync(new EntradaPage(accion));

                if (accion.IdFlujo == 2)
                    await Navigation.PushAsync(new ClientesListViewPage(accion));

                //Traspaso
                if (accion.IdFlujo == 3) {

                    // Within flow 3, action 6 goes to the client list; the others go to
                    // TraspasosPage when IdTipoOperacionSalida is 1, or to
                    // TraspasosTrazabilidadPage otherwise.
                    if (accion.IdAccion == 6)
                        await Navigation.PushAsync(new ClientesListViewPage(accion));
                    else
                    {
                        if (accion.IdTipoOperacionSalida == 1)
                            await Navigation.PushAsync(new TraspasosPage(accion));
                        else
                            await Navigation.PushAsync(new TraspasosTrazabilidadPage(accion));
                    }
                }

            }
            catch (Exception ex) {
                // Every failure, including a failed cast or lookup, shows this one generic alert.
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }
            finally
            {
                // don't do the selection action on a listview (blue color)
                expedientesListView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Rebinds the current items with the same null-then-assign step, without fetching again.
        /// </summary>
        private void refrescarListView()
        {
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = items;
        }
    }
}
