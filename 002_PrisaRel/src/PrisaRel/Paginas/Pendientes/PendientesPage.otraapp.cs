// Kept out of the build (see README, "Left out of the build"). From PendientesPage.PlantillaPendiente.cs: a restaurant till, which
// needs types that exist nowhere in this tree; its constructor and three handlers also repeat the page's own.

// ---- from PendientesPage.PlantillaPendiente.cs ----
        #region var Private

        List<VentasDto> ventas;
        // config is filled by GetData. BtnCobrar_Clicked reads its header fields, while
        // btnImprimir_Clicked loads its own local config and does not use this field.
        config config;

        #endregion var Private
        // GetData runs in the constructor, so ventas, the total label and the list are set before
        // any button handler can read ventas.
        public PendientesPage()
        {
            InitializeComponent();
            GetData();
        }
        // Both the device configuration and the sede of the sales come from the first local
        // device. If the device list is empty, indexing [0] throws, which makes the constructor
        // throw.
        private void GetData()
        {
            Services svr = new Services();
            var lisLocalDevice = svr.ObtenerListaLocalDevice();

            config = svr.ObtenerConfigDevice((int)lisLocalDevice[0].Device_Id);

            VentasHelper helper = new VentasHelper();
            ventas = helper.ObtenerVentas((int)lisLocalDevice[0].idSede, 2);
            // The total shown is whatever TotalVenta holds on this helper after ObtenerVentas has
            // run, converted to text.
            lblTotalTicker.Text = helper.TotalVenta.ToString();

            ventasListView.ItemsSource = ventas;
        }
        // The pressed button's CommandParameter has to hold a boxed int, or the cast throws. It is
        // passed to VentaDetalle along with 1 and true.
        private async void BtnVer_Clicked(object sender, EventArgs e)
        {
            Button boton = (Button)sender;
            await Navigation.PushAsync(new VentaDetalle((int)boton.CommandParameter, 1, true));

        }

        // Charges only the first sale in ventas. It inserts a ticket and one detail row per line,
        // then prints a receipt over Bluetooth or falls back to printer selection, and finally
        // reloads the page data. Rows inserted before an exception stay in place.
        private async void BtnCobrar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // With no sales, nothing happens, and this check also keeps ventas[0] from
                // throwing.
                if (ventas.Count != 0)
                {
                    ComandaPageViewModel comanda = new ComandaPageViewModel();
                    TrazabilidadContex trazabilidadContex = new TrazabilidadContex();

                    Services svr = new Services();
                    var lisLocalDevice = svr.ObtenerListaLocalDevice();

                    var mesas = svr.ObtenerMesasLiberadas((int)lisLocalDevice[0].idSede);

                    // The new ticket number is the last number plus one. When ObtenerUltimoTicket
                    // returns null it starts at 1, and a last number of 41 gives 42.
                    var ticket = svr.ObtenerUltimoTicket(1);
                    int nTicket = 0;
                    if (ticket != null)
                        nTicket = ticket.nTicket;

                    nTicket = nTicket + 1;
                    // Monto is the sum of precioUnitario times Cantidad over the first sale's
                    // lines, so 2 × 3.5 plus 1 × 5 gives 12. nMesa comes from idUltimaComanda of a
                    // freshly created ComandaPageViewModel.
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


                    // Each detail row below reads ticket_activo.id after this call, so it carries
                    // whatever id the insert leaves on the object.
                    svr.InsertarTicket(ticket_activo);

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

                    // The using block disposes the command builder after either the printing or
                    // the fallback path. GetData also runs inside the block, after that work.
                    using (PrinterCommand comandoTicket = new PrinterCommand())
                    {


                        DetalleTicket objNegocio = new DetalleTicket();
                        objNegocio.Fecha = DateTime.Now.ToString();

                        objNegocio.Documento = "Ticket de venta";
                        objNegocio.idTicket = ticket_activo.nTicket;
                        objNegocio.Propietario = config.PuntoVenta ?? string.Empty;
                        objNegocio.GARVIREN = "GARVIREN";
                        objNegocio.productosPedido = new List<VentasDtoVentaDthijas>();
                        // Copies the quantity, name and unit price of each line of the first sale
                        // into the receipt model, which the print loop then walks.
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
                        

                        // Takes the part of the total above the total divided by 1.18 and rounds
                        // it to two decimals. A total of 118 gives 118 / 1.18 = 100, then × 0.18 =
                        // 18.00. A total of 12 gives 10.1695 × 0.18 = 1.8305, which rounds to
                        // 1.83.
                        objNegocio.IGVCalculado = Math.Round((objNegocio.total / 1.18) * 0.18, 2);

                        // DependencyService supplies the platform BluetoothSocket. InitConnect is
                        // awaited before State is read, and State false leads to the fallback
                        // branch.
                        var socket = DependencyService.Get<BluetoothSocket>();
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

                            // Separator lines of 30 dashes divide the header, the ticket number,
                            // the date and waiter block, and the product list.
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
                            // Each product takes three printed lines: quantity, name, and then
                            // unit price followed by the line total. For quantity 2 at unit price
                            // 3.5 the line total is 7.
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
                            // Five line feeds advance the paper before FullCutPaper cuts it.
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.LineFeed();
                            comandoTicket.FullCutPaper();
                            // All the text above is only collected in comandoTicket. It reaches
                            // the printer in one ExecuteCommand call, and then the socket is
                            // disconnected.
                            comandoTicket.Caption = "Finished";
                            //enviar el comando generado por el dll
                            mobilePrinter.ExecuteCommand(comandoTicket.WriteCommand());

                            //desconectar
                            await socket.Disconnect();
                        }
                        else
                        {
                            // When there is no connection, the handler sends "App_Mobile" with
                            // false and "Print_Serie" with true, with this page as sender. If
                            // SerieImpresoraStatic.NombreSerie is set, it pushes a HomePage onto
                            // the MasterPage detail stack. If MainPage is not a MasterPage, the as
                            // cast gives null, the .Detail access throws, and the inner catch
                            // shows the full exception text.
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
            }
            catch (Exception ex)
            {
                // Any exception in the charge flow ends here, and only its Message is shown,
                // without the stack trace.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }

        }
        // Reprints the sede's latest ticket as a "Comanda" with service type "Delivery". It
        // rebuilds its data from the services and does not read the ventas field.
        private async void btnImprimir_Clicked(object sender, EventArgs e)
        {
            try
            {
                Services svr = new Services();
                var lisLocalDevice = svr.ObtenerListaLocalDevice();

                var config = svr.ObtenerConfigDevice((int)lisLocalDevice[0].Device_Id);
                VentasHelper helper = new VentasHelper();

                MobilePrinter mobilePrinter = new MobilePrinter();
                // If ObtenerUltimoTicket returns null, the later ticket.mesa_informacion_id access
                // throws and the outer catch shows the message.
                var ticket = svr.ObtenerUltimoTicket((int)lisLocalDevice[0].idSede);

                using (PrinterCommand comandoTicket = new PrinterCommand())
                {
                    string nMesa = "0";
                    int idSede = (int)lisLocalDevice[0].idSede;
                    int ticketMesa = 0;

                    // The handler prefers the ticket found for the same table when that ticket has
                    // Operacion_ID 0. If that ticket is missing or has another Operacion_ID, such
                    // as 10, the last ticket's own number and table are used.
                    var nroticket = svr.ObtenerTicketMesa(idSede, ticket.mesa_informacion_id);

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
                    // The product lines are the ticket's own detail list, assigned by reference.
                    objNegocio.productosPedido = ticket.lisVentasDetalleGriddto;
                    //delivery
                    objNegocio.mesa = nMesa;
                    objNegocio.empresa = config.PuntoVenta ?? string.Empty;
                    objNegocio.direccion = config.Direccion ?? string.Empty;
                    objNegocio.telefono = config.Telefono1 ?? string.Empty;
                    objNegocio.operador = config.Operador ?? string.Empty;
                    // The total is taken straight from ticket.Monto, and no amount is derived from
                    // it here.
                    objNegocio.total = ticket.Monto;
                    objNegocio.anotacionAdicionales = "Gracias";
                    objNegocio.TipoServicio = "Delivery";

                    var socket = DependencyService.Get<BluetoothSocket>();
                    await socket.InitConnect();

                    if (socket.State)
                    {
                        //imprimir comanda
                        mobilePrinter.Initialize(PrinterLanguage.Escpos, PrintMethods.Bluetooth);

                        comandoTicket.LineFeed();
                        comandoTicket.LineFeed();
                        comandoTicket.SetBold(true);
                        // Unlike the charge receipt, the header prints the document type, the
                        // business unit name and the service type instead of the store name and
                        // address.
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
                        // Same fallback as in BtnCobrar_Clicked: it sends the two messages and,
                        // when a printer series name is set, navigates to HomePage.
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
                // Exceptions from the service lookups, the null ticket or printing all end here
                // and are shown by their Message.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }

        }
