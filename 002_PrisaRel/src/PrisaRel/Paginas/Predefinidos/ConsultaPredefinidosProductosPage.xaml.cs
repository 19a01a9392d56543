/*
 * Shows the predefined product quantities for the logged-in user, grouped by type, and prints the
 * group being viewed. The constructor fills the header from the logged-in user and calls
 * refreshPage, which downloads the list, builds one entry and one button per distinct type in
 * datosAlmacen, and clears any selection. A type button fills datosAlmacenFiltrado and draws its
 * product rows; the printer button only prints once such a selection exists. Each time the page
 * appears, the session token is checked and is either refreshed or the user is sent back to login.
 */
using PrisaRel.Api;
using PrisaRel.Clases;
using PrisaRel.PredefinidosCantidadesConsulta;
using TalsaRix.Clases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Predefinidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaPredefinidosProductosPage : ContentPage
    {
        /// <summary>
        /// Holds the last parsed response; it is replaced on each successful refresh.
        /// </summary>
        private PredefinidosCantidadesModel datos = new PredefinidosCantidadesModel();
        private string _almacen = "";
        /// <summary>
        /// One entry per distinct type, rebuilt from scratch by every refreshPage call.
        /// </summary>
        private List<PredefinidosProductosCantidadesImpresion> datosAlmacen;
        /// <summary>
        /// Entries for the type last clicked. It is null until a type button is pressed and again
        /// after each refresh, and the print handler relies on that.
        /// </summary>
        private List<PredefinidosProductosCantidadesImpresion> datosAlmacenFiltrado;
        public ConsultaPredefinidosProductosPage()
        {
            InitializeComponent();
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            refreshPage();
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page also validates the session.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //Comprobamos que el usuario sigue logueado
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                //si no está logueado, lo sacamos del sistema
                LoginPage.usuario = null;
                // Replacing MainPage drops the whole navigation stack and leaves only the login
                // page.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                //si está logueado refrescamos el token 
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void refreshPage()
        {
            datosAlmacen = new List<PredefinidosProductosCantidadesImpresion>();
            // Buttons and rows are cleared first so a reload does not add a second set.
            StackBotones.Children.Clear();
            Ventas.Children.Clear();
            datosAlmacenFiltrado = null;
            var listaPredefinidos = Api.PeticionPredefinidos.getListaProductoPredefinidosCantidadesGrupos(LoginPage.usuario.Token);
            // Any status other than OK leaves the page empty and shows no message.
            if (listaPredefinidos.StatusCode == HttpStatusCode.OK)
            {
                string contenido = listaPredefinidos.Content.ReadAsStringAsync().Result;
                datos = PredefinidosCantidadesModel.FromJson(contenido);
                int index = 0;
                // Sorting groups equal types together. For example, rows with types B, A, A become
                // A, A, B, giving button A with index 0 and two products, then button B with index
                // 1 and one product.
                foreach (var almacen in datos.predefinidos.OrderBy(x => x.Tipo))
                {
                    // A type that already has an entry only gets the product appended; a new type
                    // gets a button and an entry.
                    var dato = datosAlmacen.FirstOrDefault(e => e.tipo == almacen.Tipo);
                    if (dato == null)
                    {
                        var boton = new Button { Text = almacen.Tipo, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca") };
                        boton.Clicked += OnButtonClicked;
                        StackBotones.Children.Add(boton);
                        dato = new PredefinidosProductosCantidadesImpresion();
                        dato.index = index;
                        dato.tipo = almacen.Tipo;
                        dato.productos = new List<ItemProductos>();
                        datosAlmacen.Add(dato);
                        index++;
                    }
                    dato.productos.Add(new ItemProductos() { producto = almacen.Producto, cantidad = almacen.Cantidad });
                }

            }
        }

        private async void OnPrinterButtonClicked(object sender, EventArgs e)
        {
            // The check fails when no type has been chosen yet or the chosen type has no entries.
            if (datosAlmacenFiltrado != null && datosAlmacenFiltrado.Count > 0)
            {
                try
                {
                    IImpresion impresion = new IImpresion();
                    int resul = impresion.ImprimirPredefinidoProductosCantidades(datosAlmacenFiltrado, LoginPage.usuario.Nombre).Result;
                    // Result 0 means no connected printer. Result 1 and any other value show
                    // nothing.
                    switch (resul)
                    {
                        case 0:
                            await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                            break;
                        case 1:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", "No es posible imprimir el albarán", "Ok");
                }
            }
            else
            {
                DisplayAlert("Error", "No hay datos para imprimir", "Aceptar");
            }
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            Ventas.Children.Clear();
            Button boton = sender as Button;
            // The button text is the type, and refreshPage makes one entry per type, so this list
            // normally holds a single entry.
            datosAlmacenFiltrado = datosAlmacen.Where(x => x.tipo == boton.Text).ToList();
            int index = 0;

            foreach (var almacen in datosAlmacenFiltrado)
            {
                var stacklayout1 = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = Color.White };
                // index moves in step with the outer loop, so datosAlmacenFiltrado[index] is the
                // current almacen.
                foreach (var producto in datosAlmacenFiltrado[index].productos)
                {
                    var grid = new Grid { BackgroundColor = Color.White };
                    grid.RowDefinitions.Add(new RowDefinition());
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    // The quantity column is fixed at 60 units and the name column takes the
                    // remaining width.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

                    var productoLabel = new Label { Text = producto.producto, FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, 0, 5, 0) };
                    var stockLabel = new Label { Text = producto.cantidad.ToString(), FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, Margin = new Thickness(0, 0, 5, 0) };

                    grid.BackgroundColor = Color.White;
                    grid.Children.Add(productoLabel, 0, 0);
                    grid.Children.Add(stockLabel, 1, 0);

                    
                    Ventas.Children.Add(grid);
                }

                Ventas.Children.Add(stacklayout1);
                index++;

            }
        }

        private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Both checkbox handlers reload everything, which also clears the current type
            // selection.
            refreshPage();
        }

        private void OnCheckBoxAlmacenCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            refreshPage();
        }
    }
}
