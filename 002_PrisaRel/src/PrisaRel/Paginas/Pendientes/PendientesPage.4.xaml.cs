using PrisaRel.Device.XamarinForms;
using TalsaRix.Model;
using TalsaRix.Model.Dto.Trazabilidad;
using TalsaRix.Presentation.Pendientes;
using PrintSharp.MobilePrinter;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendientesPage : ContentPage
    {
        #region var Private

        /// <summary>
        /// Holds the pending sales shown in the list. The charge handler always works on element 0
        /// of this list.
        /// </summary>
        List<VentasDto> ventas;
        /// <summary>
        /// Device configuration loaded in GetData. The charge handler prints header fields from it,
        /// so GetData must run before any click.
        /// </summary>
        config config;

        #endregion var Private

        public PendientesPage()
        {
            InitializeComponent();
            GetData();
        }
        private void GetData()
        {
            Services svr = new Services();
            var lisLocalDevice = svr.ObtenerListaLocalDevice();

            // Both the device id and the site id come from the first local device. An empty device
            // list throws here. Since this runs from the constructor, the page then fails to
            // build.
            config = svr.ObtenerConfigDevice((int)lisLocalDevice[0].Device_Id);

            VentasHelper helper = new VentasHelper();
            // The argument 2 selects which sales are listed as pending. VentasHelper must compute
            // TotalVenta during this call, because the label is filled from it right after.
            ventas = helper.ObtenerVentas((int)lisLocalDevice[0].idSede, 2);
            lblTotalTicker.Text = helper.TotalVenta.ToString();

            ventasListView.ItemsSource = ventas;
        }

        /// <summary>
        /// Builds the card template for one pending sale. Bindings rely on the item exposing
        /// tipoOperacion, cliente, fecha, ticket, estado, ventas, total and nticket. A missing
        /// property leaves the field blank and raises no error.
        /// </summary>
        private View CrearPlantillaPendiente()
        {
            Color azul = Color.FromHex("#1089DE");
            Color celeste = Color.FromHex("#1F8ACA");
            Color azulOscuro = Color.FromHex("#003D68");

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowSpacing = 0
            };
            // The row heights must keep the order of the sections added below: operation type,
            // client block, status, header, detail list, total, charge button and ticket number.
            // The star row gives the detail list the remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            // Tipo de operación
            var lblTipoOperacion = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblTipoOperacion.SetBinding(Label.TextProperty, "tipoOperacion");
            var frameTipoOperacion = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                WidthRequest = 200,
                CornerRadius = 20,
                BorderColor = azul,
                Padding = new Thickness(0),
                Content = lblTipoOperacion
            };
            grid.Children.Add(frameTipoOperacion, 0, 0);

            // Cliente, fecha y ticket
            var gridCliente = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0
            };
            gridCliente.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridCliente.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            var lblCliente = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.White
            };
            lblCliente.SetBinding(Label.TextProperty, "cliente");
            gridCliente.Children.Add(lblCliente, 0, 0);

            var lblFecha = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.White
            };
            lblFecha.SetBinding(Label.TextProperty, "fecha");
            gridCliente.Children.Add(lblFecha, 0, 1);

            var lblTicket_2 = new Label
            {
                Text = "TICKET",
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            gridCliente.Children.Add(lblTicket_2, 1, 0);

            var lblTicket_1 = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblTicket_1.SetBinding(Label.TextProperty, "ticket");
            gridCliente.Children.Add(lblTicket_1, 1, 1);

            var btnVer = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                ImageSource = "editar.png",
                BackgroundColor = Color.White,
                BorderColor = celeste,
                TextColor = celeste,
                BorderWidth = 2,
                Text = "Ver"
            };
            // BtnVer_Clicked casts CommandParameter to int. If this button gets no parameter, the
            // cast throws in the handler.
            btnVer.Clicked += BtnVer_Clicked;
            gridCliente.Children.Add(btnVer, 2, 0);
            // The view button spans both client rows so it stays square next to the two text
            // lines.
            Grid.SetRowSpan(btnVer, 2);

            grid.Children.Add(gridCliente, 0, 1);

            // Estado e impresión
            var gridEstado = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0
            };
            gridEstado.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridEstado.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            var lblEstado = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = azul,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblEstado.SetBinding(Label.TextProperty, "estado");
            var frameEstado = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 400,
                CornerRadius = 20,
                BorderColor = azul,
                Padding = new Thickness(0),
                Content = lblEstado
            };
            gridEstado.Children.Add(frameEstado, 0, 0);

            var btnImprimir = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                ImageSource = "impresora.png",
                BackgroundColor = Color.White,
                BorderColor = celeste,
                TextColor = celeste,
                BorderWidth = 2,
                Text = "I"
            };
            btnImprimir.Clicked += btnImprimir_Clicked;
            gridEstado.Children.Add(btnImprimir, 1, 0);

            grid.Children.Add(gridEstado, 0, 2);

            // Cabecera del detalle
            var gridCabecera = new Grid
            {
                Margin = new Thickness(10, 0, 0, 10),
                ColumnSpacing = 2
            };
            gridCabecera.RowDefinitions.Add(new RowDefinition { Height = 15 });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The header titles fill columns 0 to 3 in order. The first column is fixed at 150
            // wide and the others share the rest.
            string[] titulos = { "Producto", "Precio", "Cantidad", "Total" };
            for (int i = 0; i < titulos.Length; i++)
            {
                var celda = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    ColumnSpacing = 0
                };
                celda.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                celda.Children.Add(new Label
                {
                    Text = titulos[i],
                    TextColor = azulOscuro,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0)
                }, 0, 0);
                gridCabecera.Children.Add(celda, i, 0);
            }

            var frameCabecera = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridCabecera
            };
            grid.Children.Add(frameCabecera, 0, 3);

            // Detalle de la venta
            var ventasListView = new ListView
            {
                SeparatorColor = Color.White,
                BackgroundColor = azul,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = new DataTemplate(CrearPlantillaVenta)
            };
            ventasListView.SetBinding(ListView.ItemsSourceProperty, "ventas");
            grid.Children.Add(ventasListView, 0, 4);

            // Total
            var gridTotal = new Grid
            {
                Margin = new Thickness(10, 0, 0, 10),
                ColumnSpacing = 2
            };
            gridTotal.RowDefinitions.Add(new RowDefinition { Height = 25 });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });

            var gridMonto = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };
            gridMonto.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridMonto.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            gridMonto.Children.Add(new Label
            {
                Text = "total:",
                TextColor = azulOscuro,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);

            // This local label hides the page field of the same name inside the template. Only the
            // binding below sets its text.
            var lblTotalTicker = new Label
            {
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblTotalTicker.SetBinding(Label.TextProperty, "total");
            gridMonto.Children.Add(lblTotalTicker, 1, 0);

            var frameTotal = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridMonto
            };
            gridTotal.Children.Add(frameTotal, 3, 0);

            grid.Children.Add(gridTotal, 0, 5);

            // Cobro
            var btnCobrar = new Button
            {
                CornerRadius = 15,
                Text = "Cobrar",
                BackgroundColor = Color.White,
                BorderColor = azul,
                BorderWidth = 2
            };
            btnCobrar.Clicked += BtnCobrar_Clicked;
            grid.Children.Add(btnCobrar, 0, 6);

            // Número de ticket
            var lblTotalTicket = new Label
            {
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblTotalTicket.SetBinding(Label.TextProperty, "nticket");
            var frameTicket = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(0),
                WidthRequest = 50,
                Content = lblTotalTicket
            };
            grid.Children.Add(frameTicket, 0, 7);

            return new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 0,
                Padding = new Thickness(0),
                HasShadow = false,
                Content = grid
            };
        }

        /// <summary>
        /// Opens the detail page for the sale whose id is carried in the button's CommandParameter.
        /// The other two arguments are passed unchanged.
        /// </summary>
        private async void BtnVer_Clicked(object sender, EventArgs e)
        {
            Button boton = (Button)sender;
            // Navigation is awaited, but an invalid cast above throws inside an async void
            // handler. Nothing catches it here.
            await Navigation.PushAsync(new VentaDetalle((int)boton.CommandParameter, 1, true));

        }

        /// <summary>
        /// Charges the first pending sale. It stores a ticket and its lines, prints a receipt if a
        /// Bluetooth printer connects, asks for a printer otherwise, and reloads the list.
        /// </summary>
        private async void BtnCobrar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // With no pending sales, nothing is recorded or printed. The page is also not
                // refreshed in that case.
                if (ventas.Count != 0)
                {
                    ComandaPageViewModel comanda = new ComandaPageViewModel();
                    TrazabilidadContex trazabilidadContex = new TrazabilidadContex();

                    Services svr = new Services();
                    var lisLocalDevice = svr.ObtenerListaLocalDevice();

                    // The freed tables are fetched but not used by the rest of this handler.
                    var mesas = svr.ObtenerMesasLiberadas((int)lisLocalDevice[0].idSede);

                    var ticket = svr.ObtenerUltimoTicket(1);
                    int nTicket = 0;
                    if (ticket != null)
                        nTicket = ticket.nTicket;

                    // The new ticket number is one past the last stored ticket, or 1 when no
                    // ticket exists yet. Two devices charging at the same time could read the same
                    // last ticket and produce the same number, because nothing here reserves the
                    // number first.
                    nTicket = nTicket + 1;
                    var ticket_activo = new Ticket_activo()
                    {
                        fecha_registro = DateTime.Now,
                        fecha_cobro = DateTime.Now,
                        idLocal = (int)lisLocalDevice[0].idSede,
                        Device_id = (int)lisLocalDevice[0].Device_Id,
                        Monto = ventas[0].VentasSimplesSincronizado.Sum(x => x.precioUnitario * x.Cantidad),
                        TipoPago = 0,
                        Estado = 0,
                        nTicket = nTicket,
                        nMesa = comanda.idUltimaComanda.ToString(),
                        operacion_id = 10
                    };


                    // The header must be inserted before the detail lines, because each detail row
                    // copies ticket_activo.id. That id is only read after this call, so the detail
                    // rows depend on the insert assigning it.
                    svr.InsertarTicket(ticket_activo);

                    // Only the first pending sale's lines become ticket detail rows, matching the
                    // amount computed above. Unit price is not stored on the detail row, only
                    // quantity, product id and name.
                    foreach (var pedidos in ventas[0].VentasSimplesSincronizado)
                    {
                        svr.InsertarTicketDetalle(new Ticket_Detalle
                        {
                            Ticket_activo_id = ticket_activo.id,
                            Cantidad = pedidos.Cantidad,
                            producto_id = pedidos.producto_id,
                            nomProducto = pedidos.nomProducto
                        });
                    };

                    MobilePrinter mobilePrinter = new MobilePrinter();

                    // The command buffer is disposed when this block ends, whether or not printing
                    // happened.
                    using (PrinterCommand comandoTicket = new PrinterCommand())
                    {


                        DetalleTicket objNegocio = new DetalleTicket();
                        // The date text uses the device's current culture format, so the printed
                        // date differs between locales.
                        objNegocio.Fecha = DateTime.Now.ToString();

                        objNegocio.Documento = "Ticket de venta";
                        objNegocio.idTicket = ticket_activo.nTicket;
                        // Null config fields are replaced with empty strings so the printed text
                        // never contains null. Operador is printed below without this guard.
                        objNegocio.Propietario = config.PuntoVenta ?? string.Empty;
                        objNegocio.GARVIREN = "GARVIREN";
                        objNegocio.productosPedido = new List<VentasDtoVentaDthijas>();
                        for (int i = 0; i < ventas[0].VentasSimplesSincronizado.Count; i++)
                        {
                            objNegocio.productosPedido.Add(new VentasDtoVentaDthijas
                            {
                                Cantidad = ventas[0].VentasSimplesSincronizado[i].Cantidad,
                                nomProducto = ventas[0].VentasSimplesSincronizado[i].nomProducto,
                                precioUnitario = ventas[0].VentasSimplesSincronizado[i].precioUnitario,
                            });
                        }

                        objNegocio.mesa = "Mesa - Delivery";
                        objNegocio.empresa = config.PuntoVenta ?? string.Empty;
                        objNegocio.direccion = config.Direccion ?? string.Empty;
                        objNegocio.telefono = config.Telefono1 ?? string.Empty;
                        objNegocio.operador = "OPERADOR - CAJA";
                        objNegocio.total = ticket_activo.Monto;
                        objNegocio.anotacionAdicionales = "Gracias";
                        objNegocio.TipoServicio = "Ticket de venta";
                        

                        // Backs the tax share out of a tax-inclusive total at 18%, rounded to two
                        // decimals. For example, a total of 118 gives 118 / 1.18 = 100, and 100 *
                        // 0.18 = 18.00. If the total is 0, the result is 0.
                        objNegocio.IGVCalculado = Math.Round((objNegocio.total / 1.18) * 0.18, 2);

                        var socket = DependencyService.Get<BluetoothSocket>();
                        // The connection is attempted only after the ticket and its lines are
                        // saved. If no printer connects, the sale stays recorded without a printed
                        // receipt.
                        await socket.InitConnect();

                        if (socket.State)
                        {
                            //imprimir comanda
                            mobilePrinter.Initialize(PrinterLanguage.Escpos, PrintMethods.Bluetooth);

                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.SetBold(true);
                            comandoTicket.WriteLine("  {0}  ", config.PuntoVenta ?? string.Empty);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  Servicios Ejemplo");
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  {0}  ", config.PuntoVenta ?? string.Empty);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  {0}  ", config.Direccion ?? string.Empty);
                            comandoTicket.SetBold(false);
                            comandoTicket.LineFeed();

                            comandoTicket.WriteLine("------------------------------");
                            comandoTicket.SetBold(true);
                            comandoTicket.WriteLine("  TICKET");
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  {0}  ", objNegocio.idTicket);
                            comandoTicket.LineFeed();
                            comandoTicket.SetBold(false);
                            comandoTicket.WriteLine("------------------------------");
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  Fecha: {0}    ", objNegocio.Fecha);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("  Mesero: {0}    ", config.Operador);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("------------------------------");
                            comandoTicket.LineFeed();
                            comandoTicket.SetBold(true);
                            comandoTicket.WriteLine("CANT");
                            comandoTicket.WriteLine("Detalle");
                            comandoTicket.WriteLine("   S/.     TOTAL");
                            comandoTicket.SetBold(false);
                            foreach (var item in objNegocio.productosPedido)
                            {
                                comandoTicket.WriteLine(item.Cantidad);
                                comandoTicket.LineFeed();
                                comandoTicket.WriteLine(item.nomProducto);
                                comandoTicket.LineFeed();
                                // The line total is quantity times the unit price converted to
                                // decimal. For example, 3 at 2.50 prints 7.50. No column padding
                                // is applied, so long names or prices shift the layout.
                                comandoTicket.WriteLine("   " + item.precioUnitario + "        " + (item.Cantidad * Convert.ToDecimal(item.precioUnitario)));
                                comandoTicket.LineFeed();
                            }
                            comandoTicket.WriteLine("------------------------------");
                            comandoTicket.LineFeed();
                            comandoTicket.SetBold(true);
                            comandoTicket.WriteLine("TOTAL : S./  " + objNegocio.total);
                            comandoTicket.SetBold(false);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("------------------------------");
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("GRACIAS");
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            // The blank line feeds before the cut push the last printed line past
                            // the cutter. Without them the cut can land inside the text.
                            comandoTicket.FullCutPaper();
                            comandoTicket.Caption = "Finished";
                            //enviar el comando generado por el dll
                            mobilePrinter.ExecuteCommand(comandoTicket.WriteCommand());

                            //desconectar
                            await socket.Disconnect();
                        }
                        else
                        {
                            // These two messages run when the socket did not connect. Other
                            // subscribers on the same keys act on them to ask for a printer
                            // selection. The order they are sent in decides which subscriber acts
                            // first.
                            MessagingCenter.Send(this, "App_Mobile", false);
                            MessagingCenter.Send(this, "Print_Serie", true);

                            // The home page is pushed only when a printer series name is already
                            // held statically. The cast to MasterPage yields null if the main page
                            // is another type; the inner catch then shows the full exception text.
                            var serieSeleccionada = SerieImpresoraStatic.NombreSerie;
                            if (serieSeleccionada != null)
                            {
                                try
                                {
                                    await (App.Current.MainPage as MasterPage).Detail.Navigation.PushAsync(new HomePage());
                                }
                                catch (Exception ex)
                                {
                                    await Application.Current.MainPage.DisplayAlert("ERROR NE", ex.ToString(), "ok");
                                }
                            }

                        }

                        /////////////////  FIN IMPRESIÓN
                        GetData();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above lands here and shows only the exception message.
                // Database inserts that already succeeded before the failure are not undone.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }

        }
        /// <summary>
        /// Reprints the last stored ticket of the site as an order slip. It prefers the table
        /// ticket with operation id 0, and refreshes the list afterwards.
        /// </summary>
        private async void btnImprimir_Clicked(object sender, EventArgs e)
        {
            try
            {
                Services svr = new Services();
                var lisLocalDevice = svr.ObtenerListaLocalDevice();

                // This local config hides the page field. The reprint always uses freshly read
                // configuration.
                var config = svr.ObtenerConfigDevice((int)lisLocalDevice[0].Device_Id);
                VentasHelper helper = new VentasHelper();

                MobilePrinter mobilePrinter = new MobilePrinter();
                // This reprint reads the last ticket by site id. The charge handler asks for the
                // last ticket with the argument 1.
                var ticket = svr.ObtenerUltimoTicket((int)lisLocalDevice[0].idSede);

                using (PrinterCommand comandoTicket = new PrinterCommand())
                {
                    string nMesa = "0";
                    int idSede = (int)lisLocalDevice[0].idSede;
                    int ticketMesa = 0;

                    // If no last ticket exists for the site, ticket is null and reading
                    // mesa_informacion_id throws. The outer catch then shows that error.
                    var nroticket = svr.ObtenerTicketMesa(idSede, ticket.mesa_informacion_id);

                    // The table ticket's number and table are used only when a row is found and
                    // its operation id is 0. Otherwise the values come from the last ticket of the
                    // site.
                    if (nroticket != null && nroticket.Operacion_ID == 0)
                    {
                        ticketMesa = nroticket.nTicket;
                        nMesa = nroticket.nMesa;
                    }
                    else
                    {
                        ticketMesa = ticket.nTicket;
                        nMesa = ticket.nMesa;
                    }

                    DetalleTicket objNegocio = new DetalleTicket();
                    objNegocio.Fecha = DateTime.Now.ToString();

                    objNegocio.Documento = "Comanda";
                    objNegocio.idTicket = ticketMesa;
                    objNegocio.Propietario = config.Unidad_Negocio_Nombre ?? string.Empty;
                    // The printed lines come straight from the stored ticket's detail list. If
                    // that list is null, the foreach below throws and the outer catch reports it.
                    objNegocio.productosPedido = ticket.lisVentasDetalleGriddto;
                    //delivery
                    objNegocio.mesa = nMesa;
                    objNegocio.empresa = config.PuntoVenta ?? string.Empty;
                    objNegocio.direccion = config.Direccion ?? string.Empty;
                    objNegocio.telefono = config.Telefono1 ?? string.Empty;
                    objNegocio.operador = config.Operador ?? string.Empty;
                    objNegocio.total = ticket.Monto;
                    objNegocio.anotacionAdicionales = "Gracias";
                    objNegocio.TipoServicio = "Delivery";

                    var socket = DependencyService.Get<BluetoothSocket>();
                    // Connection is tried once per click. When it fails, the user is sent through
                    // the same printer prompt as in the charge handler.
                    await socket.InitConnect();

                    if (socket.State)
                    {
                        //imprimir comanda
                        mobilePrinter.Initialize(PrinterLanguage.Escpos, PrintMethods.Bluetooth);

                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.SetBold(true);
                        comandoTicket.WriteLine("  {0}  ", objNegocio.Documento);
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("  {0}  ", objNegocio.Propietario);
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("  {0}  ", objNegocio.TipoServicio);
                        comandoTicket.SetBold(false);
                        comandoTicket.LineFeed();

                        comandoTicket.WriteLine("------------------------------");
                        comandoTicket.SetBold(true);
                        comandoTicket.WriteLine("  COMANDA");
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("  {0}  ", objNegocio.idTicket);
                        comandoTicket.LineFeed();
                        comandoTicket.SetBold(false);
                        comandoTicket.WriteLine("------------------------------");
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("  Fecha: {0}    ", objNegocio.Fecha);
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("  Mesero: {0}    ", objNegocio.operador);
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("------------------------------");
                        comandoTicket.LineFeed();
                        comandoTicket.SetBold(true);
                        comandoTicket.WriteLine("CANT");
                        comandoTicket.WriteLine("Detalle");
                        comandoTicket.WriteLine("   S/.     TOTAL");
                        comandoTicket.SetBold(false);
                        foreach (var item in objNegocio.productosPedido)
                        {
                            comandoTicket.WriteLine(item.Cantidad);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine(item.nomProducto);
                            comandoTicket.LineFeed();
                            comandoTicket.WriteLine("   " + item.precioUnitario + "        " + (item.Cantidad * Convert.ToDecimal(item.precioUnitario)));
                            comandoTicket.LineFeed();
                        }
                        comandoTicket.WriteLine("------------------------------");
                        comandoTicket.LineFeed();
                        comandoTicket.SetBold(true);
                        comandoTicket.WriteLine("TOTAL : S./  " + objNegocio.total);
                        comandoTicket.SetBold(false);
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("------------------------------");
                        comandoTicket.LineFeed();
                        comandoTicket.WriteLine("GRACIAS");
                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.FullCutPaper();
                        comandoTicket.Caption = "Finished";

                        //enviar el comando generado por el dll
                        mobilePrinter.ExecuteCommand(comandoTicket.WriteCommand());

                        //desconectar
                        await socket.Disconnect();
                    }
                    else
                    {
                        MessagingCenter.Send(this, "App_Mobile", false);
                        MessagingCenter.Send(this, "Print_Serie", true);

                        var serieSeleccionada = SerieImpresoraStatic.NombreSerie;
                        if (serieSeleccionada != null)
                        {
                            try
                            {
                                await (App.Current.MainPage as MasterPage).Detail.Navigation.PushAsync(new HomePage());
                            }
                            catch (Exception ex)
                            {
                                await Application.Current.MainPage.DisplayAlert("ERROR NE", ex.ToString(), "ok");
                            }
                        }

                    }

                    /////////////////  FIN IMPRESIÓN
                    GetData();
                }


            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }

        }
    }
}
