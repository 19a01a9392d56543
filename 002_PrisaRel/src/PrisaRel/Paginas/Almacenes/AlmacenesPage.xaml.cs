/*
 * Shows the logged-in user's warehouses and their product stock in a carousel. The constructor
 * fills the header labels from LoginPage.usuario and loads the data once. OnAppearing checks the
 * session token each time the page appears: it returns to login if the token is no longer active
 * and refreshes it otherwise. refreshPage fetches all warehouse rows, keeps those allowed for the
 * user, groups them by warehouse name and binds the result.
 */
using PrisaRel.Api;
using PrisaRel.AlmacenesConsulta;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Almacenes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlmacenesPage : ContentPage
    {
        /// <summary>
        /// One carousel entry: a warehouse with the product rows grouped under it.
        /// </summary>
        public class ItemAlmacen
        {
            public string Almacen { get; set; }
            public string TipoAlmacen { get; set; }
            public List<ItemAlmacenProducto> Stock { get; set; }
        }
        public class ItemAlmacenProducto
        {
            public int StockActual { get; set; }
            public String Producto { get; set; }
        }

        AlmacenesDatosModel datos = new AlmacenesDatosModel();
        /// <summary>
        /// Replaced with a new list on every refreshPage call and used as the carousel's
        /// ItemsSource.
        /// </summary>
        List<ItemAlmacen> almacenes;

        public AlmacenesPage()
        {
            InitializeComponent();
            // LoginPage.usuario must already be set, or these reads throw.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            refreshPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Comprobación del token de conexión
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                // Replacing MainPage with a new login page drops the current navigation stack, so
                // the user has to log in again.
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            else LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
        }

        void refreshPage()
        {
            almacenes = new List<ItemAlmacen>();
            var respuesta = PeticionAlmacenes.getListaAlmacenes(LoginPage.usuario.Token);
            // Any other status leaves almacenes empty, so the carousel shows no warehouses.
            if (respuesta.StatusCode == HttpStatusCode.OK)
            {
                // Result blocks until the whole body has been read.
                String responseBody = respuesta.Content.ReadAsStringAsync().Result;
                datos = AlmacenesDatosModel.FromJson(responseBody);

                foreach (var almacen in datos.almacenes)
                {
                    // Rows whose Id is not in LoginPage.almacenes are skipped.
                    if (LoginPage.almacenes.FirstOrDefault(e => e.Id == almacen.Id) != null)
                    {
                        // Rows are grouped by warehouse name, and the first row seen supplies
                        // TipoAlmacen.
                        var al = almacenes.FirstOrDefault(e => e.Almacen == almacen.Almacen);
                        if (al == null)
                        {
                            al = new ItemAlmacen();
                            al.Almacen = almacen.Almacen;
                            al.TipoAlmacen = almacen.TipoAlmacen;
                            al.Stock = new List<ItemAlmacenProducto>();
                            almacenes.Add(al);
                        }
                        // A zero-stock product is kept only in "Fijo" warehouses: with stock 0 it
                        // is listed under "Fijo" and dropped under any other type.
                        if (almacen.StockActual == 0)
                        {
                            if (almacen.TipoAlmacen == "Fijo")
                            {
                                al.Stock.Add(new ItemAlmacenProducto { StockActual = almacen.StockActual, Producto = almacen.Producto });
                            }
                        }
                        else al.Stock.Add(new ItemAlmacenProducto { StockActual = almacen.StockActual, Producto = almacen.Producto });
                    }
                }
                // Rows are added in API order, so each warehouse's products are sorted by name
                // afterwards.
                foreach (ItemAlmacen item in almacenes) item.Stock = item.Stock.OrderBy(x => x.Producto).ToList();
            }
            carouselConductores.ItemsSource = null;
            carouselConductores.ItemsSource = almacenes;
        }
    }
}
