/*
 * Shows the logged-in user's materials in a list and lets the user narrow it by free status and by
 * material type. The constructor fills the header from the static LoginPage.usuario. It then loads
 * the type names into the picker and the materials into the list, using HTTP calls whose responses
 * are read by blocking on the result. Both filters work on the full list built at load time and
 * are reapplied together whenever the checkbox or picker changes. On every appearance the token is
 * checked and either refreshed or the user is sent back to login.
 */
using PrisaRel.Api;
using PrisaRelMaterialesConsultaDatosModel;
using PrisaRelWAPPMateriales;
using NdefLibrary.Ndef;
using Plugin.NFC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Materiales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaMaterialPage : ContentPage
    {
        private List<ItemProveedor> itemsProveedor;
        private List<ItemTipoMaterial> itemsTipoMaterial;
        private List<WAPPMaterialesModel> itemsMateriales;
        /// <summary>
        /// Full list built by buscarMateriales; filtrar only reads it, so it stays the source for
        /// every combination of filters.
        /// </summary>
        private List<ItemMaterial> items;
        /// <summary>
        /// Rows currently shown; when no filter applies this is the same list object as items.
        /// </summary>
        private List<ItemMaterial> itemsFiltrados;
        private MaterialesConsultaDatosModel datosMaterial = new MaterialesConsultaDatosModel();
        /// <summary>
        /// Id of the last tapped row, set by the tap handler.
        /// </summary>
        private int idMaterial;

        public ConsultaMaterialPage()
        {

            InitializeComponent();
            // LoginPage.usuario must be set before this page is created; the header shows its
            // name, its work date as day-month-year and its Almacen value.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            accionLabel.IsVisible = false;


            // Types are loaded before materials, and the constructor does not return until both
            // responses have been read.
            inicializar();
            buscarMateriales();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An expired token replaces the whole navigation stack with a new login page; a valid
            // one is swapped for a refreshed token, which later requests read from
            // LoginPage.usuario.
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


                // The call with the extra 0 argument returns the data whose tipos fill the picker.
                var respuesta = PeticionMaterial.getListaMaterial(0, LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new LoginPage();

                }
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Error", "No hay materiales para esa busqueda", "Ok");

                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    datosMaterial = MaterialesConsultaDatosModel.FromJson(content);

                    itemsTipoMaterial = new List<ItemTipoMaterial>();

                    foreach (var t in datosMaterial.tipos)
                    {
                        // filtrar compares these names with each material's TipoMaterial as plain
                        // strings, so they must match exactly.
                        PickerMaterial.Items.Add(t.Nombre);
                    }
                    // -1 means no type is chosen, which filtrar treats as no type filter.
                    PickerMaterial.SelectedIndex = -1;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Error al inicializar los datos", "Ok");
            }
        }

        private void buscarMateriales()
        {
            try
            {


                var respuesta = PeticionMaterial.getListaMaterial(LoginPage.usuario.Token);
                if (respuesta.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                    LoginPage.usuario = null;
                    Application.Current.MainPage = new NavigationPage(new LoginPage());

                }
                if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "Ok");
                    // NotFound gives an empty, non-null list, so the view and filters still have a
                    // list to work on.
                    this.items = new List<ItemMaterial>();
                }
                else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = respuesta.Content.ReadAsStringAsync().Result;
                    this.itemsMateriales = WAPPMaterialesModel.FromJson(content).ToList();


                    this.items = new List<ItemMaterial>();
                    foreach (var m in this.itemsMateriales)
                    {
                        String lb;
                        // Only an Ocupado of exactly true gives "O"; every other value gives "L",
                        // which the free-only filter keeps.
                        if (m.Ocupado == true)
                            lb = "O";
                        else
                        {
                            lb = "L";
                        }
                        // EstadoAbrv is the first character of the state text, so a state of
                        // "Disponible" gives "D"; an empty state text throws here and ends in the
                        // catch below.
                        this.items.Add(new ItemMaterial() { Id = m.Id, TipoMaterial = m.TipoMaterial, EstadoMaterial = m.EstadoMaterial, Ocupado = lb, EstadoAbrv = m.EstadoMaterial.ToString().Substring(0, 1), NSerie = m.NSerie, IdNFC = m.IdNFC, IdCliente = m.IdCliente, Nombre = m.Nombre });
                    }

                }
                else
                {
                    // Other statuses leave items unchanged, so after a failed first load it stays
                    // null and filtrar skips both filters.
                    DisplayAlert("Información", "No hay clientes para esa busqueda", "OK");
                }


            }
            catch (Exception)
            {
                DisplayAlert("Información", "Error en la busqueda", "OK");
            }
            finally
            {
                // Clearing the source first makes the view rebind even when the same list instance
                // is assigned again; this runs after success and after failure.
                this.expedientesListView.ItemsSource = null;
                this.expedientesListView.ItemsSource = this.items;
            }
        }

        private async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            try
            {

                // A tapped item that is not an ItemMaterial makes item null, so the next line
                // throws and the catch shows the alert.
                ItemMaterial item = e.Item as ItemMaterial;
                this.idMaterial = item.Id;
                this.expedientesListView.SelectedItem = -1;


            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Se ha producido un error inesperado al realizar la operación", "Cerrar");
            }

        }
        private void refrescarViewExpediente()
        {
            // Rebinds the unfiltered list, so any filter currently shown is dropped.
            this.expedientesListView.ItemsSource = null;
            this.expedientesListView.ItemsSource = this.items;

        }

        private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {

            this.filtrar();
        }
        private void PickerMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.filtrar();
        }
        /// <summary>
        /// Applies the free-only checkbox first, then the type picker on top of it. For example,
        /// with the checkbox on and type X chosen, only rows with Ocupado "L" and TipoMaterial X
        /// remain. When items is null, both filters are skipped and the view is bound to null.
        /// </summary>
        private void filtrar()
        {
            Boolean checkMaterial = false;
            this.itemsFiltrados = this.items;
            if (this.checkBoxMaterial.IsChecked == true && this.items != null)
            {
                this.itemsFiltrados = this.items.Where(e => e.Ocupado == "L").ToList();
                checkMaterial = true;
            }
            if (this.PickerMaterial.SelectedIndex != -1 && this.items != null)
            {
                if (checkMaterial)
                {
                    // Narrows the already filtered free rows, so the two filters combine instead
                    // of replacing each other.
                    this.itemsFiltrados = this.itemsFiltrados.Where(e => e.TipoMaterial == this.PickerMaterial.SelectedItem.ToString()).ToList();
                }
                else
                {
                    this.itemsFiltrados = this.items.Where(e => e.TipoMaterial == this.PickerMaterial.SelectedItem.ToString()).ToList();
                }

            }

            // Source is reset to null first so the view rebinds even when itemsFiltrados is the
            // same object as before.
            this.expedientesListView.ItemsSource = null;
            this.expedientesListView.ItemsSource = this.itemsFiltrados;



        }



    }
}
