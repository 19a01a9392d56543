/*
 * Shows the predefined client products, grouped by type, and prints them. When the page is built,
 * it fills the header labels from the logged-in user and fetches the list from the server. From
 * that list it builds one button per distinct type and one record per type/client pair, each
 * holding that client's products. Tapping a type button keeps only that type's records and draws a
 * bordered block per client, each with its own print button. A separate printer handler prints
 * every record in the current selection. OnAppearing checks the user's token and sends the app
 * back to login once the token is no longer active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

using PrisaRel.Api;
using PrisaRel.Clases;
using PrisaRel.PredefinidosClientesConsulta;
using TalsaRix.Clases;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

namespace PrisaRel.Paginas.Predefinidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaPredefinidosClientesPage : ContentPage
    {
        /// <summary>
        /// Every type/client record built by refreshPage. Their index values run from 0 upward in
        /// insertion order, and imprimir uses them as lookup keys.
        /// </summary>
        List<PredefinidosClientesCantidadesImpresion> datosAlmacen;
        /// <summary>
        /// Records of the last tapped type. It is null until a type button is tapped and again
        /// after each refresh, and the print-all handler treats null as having no data.
        /// </summary>
        List<PredefinidosClientesCantidadesImpresion> datosAlmacenFiltrado;
        PredefinidosClientesModel datos;
        private string _almacen = "";
        public ConsultaPredefinidosClientesPage()
        {
            datos = new PredefinidosClientesModel();
            InitializeComponent();
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // The list is fetched here and again whenever either checkbox changes, not each time
            // the page appears.
            refreshPage();
        }

        protected override void OnAppearing()

        {
            // Controlamos si está activo el token del usuario.
            base.OnAppearing();
            // An inactive token clears the user and replaces the whole main page with a new
            // navigation stack rooted at login.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario= null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // refrescar el token
                LoginPage.usuario.Token=TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }
        private void refreshPage()
        {
            // Buttons, blocks and the selection are cleared before fetching, so a refresh starts
            // from empty instead of adding duplicates.
            datosAlmacen= new List<PredefinidosClientesCantidadesImpresion>();
            StackBotones.Children.Clear();
            StackTicket.Children.Clear();
            datosAlmacenFiltrado = null;
            HttpResponseMessage response = PeticionPredefinidos.getListaClientesProductosPredefinidos(LoginPage.usuario.Token);
            // Only a 200 response fills the page; any other status leaves it empty and shows no
            // message.
            if (response.StatusCode== HttpStatusCode.OK)
            {
                string consulta = response.Content.ReadAsStringAsync().Result;
                datos = PredefinidosClientesModel.FromJson(consulta);
                int i = 0;
                // Sorting by type, then name, sets both the button order and the index order.
                // Example: rows (B, Ana, p1), (A, Luis, p2), (A, Luis, p3) give button A, record 0
                // Luis with p2 and p3, then button B, record 1 Ana with p1.
                foreach (var linea in datos.predefinidos.OrderBy(x => x.Tipo).ThenBy(x => x.Nombre))
                {
                    // The type lookup runs before this row's record is added; otherwise a new type
                    // would already be found and would get no button.
                    var registroConsulta = datosAlmacen.FirstOrDefault(e => e.tipo == linea.Tipo);
                    var registroProductosConsulta = datosAlmacen.FirstOrDefault(e => e.tipo == linea.Tipo && e.cliente ==linea.Nombre);
                    if(registroConsulta == null)
                    {
                        Button boton = new Button
                        {
                            Text = linea.Tipo,
                            BackgroundColor = Color.White,
                            TextColor = Color.FromHex("#1f8aca")
                        };
                        boton.Clicked += OnButtonClicked;
                        StackBotones.Children.Add(boton);
                    }
                    // i only advances when a new record is created, so each index equals that
                    // record's position in datosAlmacen.
                    if(registroProductosConsulta == null)
                    {
                        registroProductosConsulta= new PredefinidosClientesCantidadesImpresion();
                        registroProductosConsulta.index = i;
                        registroProductosConsulta.tipo= linea.Tipo;
                        registroProductosConsulta.cliente= linea.Nombre;
                        registroProductosConsulta.productosClientes = new List<ItemProductosClientes>();
                        datosAlmacen.Add(registroProductosConsulta);
                        i++;
                    }
                    ItemProductosClientes itemaAnadir = new ItemProductosClientes();
                    itemaAnadir.producto= linea.Producto;
                    itemaAnadir.cantidad = linea.Cantidad;
                    registroProductosConsulta.productosClientes.Add(itemaAnadir);
                }
            }
        }

        /// <summary>
        /// Lays out one client: the name in the middle column of row 1, the index button in the
        /// left column, and the print button in the right column spanning rows 0 and 1.
        /// </summary>
        private void crearBloque(PredefinidosClientesCantidadesImpresion item)
        {
            Frame MiBordeo = new Frame()
            {
                Margin = 0,
                CornerRadius = 10,
                HasShadow = false,
                BorderColor = Color.FromHex("#1f8aca"),
                ClassId = "Frame" + item.index.ToString()
            };

            Grid Grid_2 = new Grid()
            {
                Margin = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions =
                {
                    new RowDefinition() { Height = 20 },
                    new RowDefinition() { Height = 20 },
                    new RowDefinition() { Height = 20 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = 60 },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = 60 }
                }
            };
            Label nombreCliente = new Label()
            {
                Text = item.cliente,
                TextColor = Color.FromHex("#1f8aca"),
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = 0
            };
            Button numVentaButton = new Button()
            {
                Text = item.index.ToString() + "   ",
                CornerRadius = 15,
                HeightRequest = 30,
                WidthRequest = 30,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                Padding = new Thickness(10, 0, 0, 0)

            };
            Button printerButton = new Button()
            {
                CornerRadius = 15,
                HeightRequest = 30,
                WidthRequest = 30,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#1f8aca"),
                BorderWidth = 2,
                ImageSource = "impresora.png",
                Padding = new Thickness(10, 0, 0, 0),
                Command = new Command(() => imprimir(item.index))
            };

            Grid_2.Children.Add(nombreCliente, 1, 1);
            Grid_2.Children.Add(numVentaButton, 0, 1);
            Grid_2.Children.Add(printerButton, 2, 0);
            Grid.SetRowSpan(printerButton,2);

            StackTicket.Children.Add(MiBordeo);
            MiBordeo.Content = Grid_2;
        }

        private async void imprimir(int index)
        {
            // If no record carries this index, nothing is printed and no message is shown.
            var bloque = datosAlmacen.FirstOrDefault(x => x.index == index);
            if (bloque != null)
            {
                IImpresion imprimir = new IImpresion();
                // A result of 0 is reported as a disconnected printer; any other value shows
                // nothing.
                var result = imprimir.ImprimirPredefinidoCliente(bloque, LoginPage.usuario.Nombre).Result;
                if(result == 0)
                {
                    await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                }
            }
        }


        private async void OnPrinterButtonClicked(object sender, EventArgs e)
        {
            // Printing all needs a type to have been tapped and the filter to contain at least one
            // record.
            if (datosAlmacenFiltrado != null && datosAlmacenFiltrado.Count > 0)
            {
                // The prompt names the type of the first record; every filtered record shares that
                // type because the filter matches one type.
                if (await DisplayAlert("Imprimir", "¿Desea imprimir todos los \n predefinidos de " + datosAlmacenFiltrado[0].tipo + " ?", "Si", "No"))
                {
                    try
                    {
                        IImpresion imprimir = new IImpresion();
                        var result = imprimir.ImprimirPredefinidoClientesTodos(datosAlmacenFiltrado, LoginPage.usuario.Nombre).Result;
                        // As with a single print, only a result of 0 is reported.
                        if(result == 0)
                        {
                            await DisplayAlert("Error", "La impresora no esta conectada.\nConecte la impresora para poder imprimir", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the print-all call ends up in this generic message.
                        await DisplayAlert("Error", "No es posible imprimir el albarán", "Ok");
                    }
                }
            }
            else
            {
                // This is also reached after a refresh, because refreshPage resets the selection
                // to null.
                DisplayAlert("Error", "No hay datos para imprimir", "Aceptar");
            }

        }



        private void OnButtonClicked(object sender, EventArgs e)
        {
            StackTicket.Children.Clear();
            Button boton = sender as Button;
            // The button's text is the type name, so the label itself is the filter key.
            datosAlmacenFiltrado = datosAlmacen.Where(x => x.tipo == boton.Text).ToList();
            int j = 0;
            foreach (var item in datosAlmacenFiltrado)
            {
                var frame = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White };

                // Each call appends one block to StackTicket, which was cleared above, so only the
                // tapped type's clients are shown.
                crearBloque(item);

                j++;
            }
        }

        private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Both checkboxes trigger a full refetch, which also drops the selected type and its
            // drawn blocks.
            refreshPage();
        }
        private void OnCheckBoxAlmacenCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Same full refresh as the other checkbox.
            refreshPage();
        }
    }
}
