/*
 * Shows the stock of the user's warehouses. refreshPage fetches the stock rows with the user's
 * token and groups them into one Item per warehouse in datosAlmacen, adding one button per
 * warehouse to StackBotones. Unless checkBoxAlmacenes is checked, it hides warehouses whose
 * products all have zero stock. Clicking a button lists that warehouse's products and quantities
 * in Ventas, and it skips zero quantities unless checkBoxProductos is checked. Both checkbox
 * handlers call refreshPage again, and OnAppearing checks or refreshes the session token each time
 * the page shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using PrisaRel.Paginas.Almacenes;
using PrisaRel.Api;
using PrisaRel.AlmacenesConsulta;


namespace PrisaRel.Paginas.Consulta
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaAlmacenesPage : ContentPage
    {
        /// <summary>
        /// Replaced with the parsed response on each successful refresh.
        /// </summary>
        AlmacenesDatosModel datos = new AlmacenesDatosModel();
        List<AlmacenesPage.ItemAlmacen> almacenes;
        string _almacen = "";
        /// <summary>
        /// One warehouse with its product rows; index is the order in which the warehouse was first
        /// met, which matches its button's position in StackBotones.
        /// </summary>
        public class Item
        {
            public int index { get; set; }
            public string almacen { get; set; }
            public List<ItemAlmacenProductos> productos { get; set; }
        }
        public class ItemAlmacenProductos
        {
            public int Id { get; set; }
            public string AlmacenProducto { get; set; }
            /// <summary>
            /// Holds StockActual as text; it is later parsed with Convert.ToInt32 in refreshPage
            /// and compared to the string "0" in OnButtonClicked.
            /// </summary>
            public string AlmacenCantidad { get; set; }
        }
        /// <summary>
        /// datosAlmacen is rebuilt by refreshPage and read by OnButtonClicked; datosAlmacenFiltrado
        /// keeps the entries for the last clicked button.
        /// </summary>
        List<Item> datosAlmacen;
        List<Item> datosAlmacenFiltrado;
        public ConsultaAlmacenesPage()
        {
            
            InitializeComponent();
            // LoginPage.usuario must already be set before this page is built.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            refreshPage();

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An inactive token ends the session: the user is cleared and the login page replaces
            // the whole navigation stack; otherwise the stored token is swapped for a refreshed
            // one.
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
        void refreshPage()
        {
            // Starting from an empty list and no buttons keeps repeated refreshes from duplicating
            // warehouses.
            datosAlmacen = new List<Item>();
            StackBotones.Children.Clear();
            // Blocking call; any status other than OK leaves the page with no buttons and an empty
            // datosAlmacen.
            HttpResponseMessage resp = PeticionAlmacenes.getListaAlmacenes(LoginPage.usuario.Token);
            if (resp.StatusCode == HttpStatusCode.OK)
            {
                string contenido = resp.Content.ReadAsStringAsync().Result;
                datos = AlmacenesDatosModel.FromJson(contenido);
                int count = 0;
                // Sorting by product orders each warehouse's product list by name and also orders
                // the buttons. For example, rows (Bolt, W2) and (Axle, W1) give the W1 button
                // first, because W1 owns the first product.
                foreach (var almacen in datos.almacenes.OrderBy(x => x.Producto))
                {
                    // Rows for warehouses not listed in LoginPage.almacenes are dropped.
                    if (LoginPage.almacenes.FirstOrDefault(e=>e.Nombre== almacen.Almacen)!=null)
                    {
                        // The first row seen for a warehouse creates its button and Item; later
                        // rows only append products.
                        Item item = datosAlmacen.FirstOrDefault(e => e.almacen == almacen.Almacen);
                        if (item == null)
                        {
                            Button _boton = new Button { Text = almacen.Almacen };
                            _boton.BackgroundColor = Color.White;
                            _boton.TextColor = Color.FromHex("#1f8aca");
                            _boton.Clicked += OnButtonClicked;
                            StackBotones.Children.Add(_boton);
                            item = new Item { index = count, almacen = almacen.Almacen, productos = new List<ItemAlmacenProductos>() };
                            datosAlmacen.Add(item);
                            count++;
                        }
                        item.productos.Add(new ItemAlmacenProductos { Id=almacen.Id, AlmacenProducto = almacen.Producto, AlmacenCantidad = almacen.StockActual.ToString() });
                    }
                }
                // With the box unchecked, a warehouse whose quantities are "0","0" is hidden,
                // while one with "0","3" stays visible. Every Item has at least one product,
                // because it is created together with its first row.
                if (!checkBoxAlmacenes.IsChecked)
                {
                    foreach (Item item in datosAlmacen)
                    {
                        bool resultado = true;
                        foreach (ItemAlmacenProductos itemAlmacen in item.productos)
                        {
                            if (Convert.ToInt32(itemAlmacen.AlmacenCantidad) != 0)
                            {
                                resultado = false;
                            }
                        }
                        if (resultado==true)
                        {
                            // The cast holds because refreshPage only ever adds Buttons to
                            // StackBotones; matching is by the warehouse name shown as button
                            // text.
                            foreach (View view in StackBotones.Children)
                            {
                                if (((Button)view).Text == item.almacen)
                                {
                                    view.IsVisible = false;
                                }
                            }
                        }
                    }
                }
                
            };
        }
        void OnButtonClicked(object sender, EventArgs e)
        {
            // Clears the previous warehouse's listing before the new one is drawn.
            Ventas.Children.Clear();
            var boton = sender as Button;
            
            // Warehouse names are unique in datosAlmacen, so this list has at most one entry.
            datosAlmacenFiltrado= datosAlmacen.Where(x=>x.almacen== boton.Text).ToList();
            int count = 0;
            int countAlmacen = 0;

            foreach (Item item in datosAlmacenFiltrado)
            {
                StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = Color.White };

                // countAlmacen advances once per outer pass, so this indexes the same entry as
                // item.
                foreach (ItemAlmacenProductos almacenProducto in datosAlmacenFiltrado[countAlmacen].productos)
                {
                    // Checked shows every product, zero stock included; otherwise only rows whose
                    // quantity text is not "0" are drawn.
                    if (checkBoxProductos.IsChecked == true)
                    {
                        StackLayout _stack = new StackLayout { Orientation = StackOrientation.Vertical,BackgroundColor= Color.FromHex("#1f8aca") };
                        // The first column takes the remaining width for the product name, and the
                        // second is fixed at 60 units for the quantity.
                        Grid _grid = new Grid { RowDefinitions = { new RowDefinition { } },ColumnDefinitions = { new ColumnDefinition { }, new ColumnDefinition { Width = new GridLength(60) } } };
                        Label esquemaLabel = new Label { Text = almacenProducto.AlmacenProducto, FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center,HorizontalTextAlignment=TextAlignment.Start, Margin = new Thickness(0, 0, 5, 0) };
                        Label cantidadLabel = new Label { Text = almacenProducto.AlmacenCantidad, FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center,HorizontalTextAlignment=TextAlignment.End, Margin = new Thickness(0, 0, 5, 0) };
                        _grid.BackgroundColor = Color.White;
                        _grid.Children.Add(esquemaLabel,0,0);
                        _grid.Children.Add(cantidadLabel,1,0);
                        Ventas.Children.Add(_grid);
                        //El metodo Add(objeto_ as View,x,y) : Add con  parametros en la columna "x"y la fila= y
                        count++;
                        
                    }
                    else
                    {
                        if (almacenProducto.AlmacenCantidad!="0")
                        {
                            StackLayout _stack = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = Color.FromHex("#1f8aca") };
                            Grid _grid = new Grid { RowDefinitions = { new RowDefinition { } }, ColumnDefinitions = { new ColumnDefinition { }, new ColumnDefinition { Width = new GridLength(60) } } };
                            Label esquemaLabel = new Label { Text = almacenProducto.AlmacenProducto, FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, 0, 5, 0) };
                            Label cantidadLabel = new Label { Text = almacenProducto.AlmacenCantidad, FontSize = 18, BackgroundColor = Color.White, TextColor = Color.FromHex("#1f8aca"), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, Margin = new Thickness(0, 0, 5, 0) };
                            _grid.BackgroundColor = Color.White;
                            _grid.Children.Add(esquemaLabel, 0, 0);
                            _grid.Children.Add(cantidadLabel, 1, 0);

                            Ventas.Children.Add(_grid);
                            //El metodo Add(objeto_ as View,x,y) : Add con  parametros en la columna "x"y la fila= y
                            count++;
                        }
                    }
                }
                // Adds an empty white layout after each warehouse's rows.
                Ventas.Children.Add(stackLayout);
                countAlmacen++;
            }

        }
        /// <summary>
        /// Rebuilds the buttons only; what Ventas shows stays as it is until a warehouse button is
        /// clicked again.
        /// </summary>
        void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            refreshPage();
        }
        /// <summary>
        /// Changing whether empty warehouses are shown requires rebuilding the buttons and their
        /// visibility.
        /// </summary>
        void OnCheckBoxAlmacenCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            refreshPage();
        }
    }
    
}
