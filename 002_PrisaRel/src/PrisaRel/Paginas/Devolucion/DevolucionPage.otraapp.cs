// Kept out of the build (see README, "Left out of the build"). From DevolucionPage.xaml.cs: a vending-van app's logic
// (its local database, adb and Wi-Fi commands, printing through adb), which needs types that exist nowhere in this
// tree; five of its handlers (btnMasivo_Clicked, BtnFinger_Clicked, BtnGuiar_Clicked, VentasListView_ItemTapped,
// ProductosListView_ItemTapped) also repeat this app's own in DevolucionPage.Devolucion.cs. From
// DevolucionPage.PlantillaVenta.cs: the constructor DevolucionPage(), which repeats the one built in DevolucionPage.xaml.cs.

// ---- from DevolucionPage.xaml.cs ----
        ServiciosBBDD servicioBBDD;
            // The single database service that every loader, handler and print method here awaits.
            // It has to be set before OnAppearing and the button handlers run, because each of
            // them starts by reading through it.
            servicioBBDD = new ServiciosBBDD();
        
        #region Eventos

        #region Carga pagina
        // Runs each time the page appears. It resets both quantity entries, fills the header
        // labels from vehicle 1, the current sale and parameter row 1, and hides both entry
        // panels. It then loads the no-price products, the warehouses, the payment forms and the
        // current sales, in that order and one after another.
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Both entries go back to "1" on every appearance, so a quantity typed before leaving
            // the page is not kept when the user returns.
            entryCantidad.Text = "1";
            entryCantidadSinPrecio.Text = "1";

            // Vehicle 1 and parameter row 1 are fixed keys. The print methods and the warehouse,
            // payment and sales loaders read the same ids again later, so these rows must exist
            // for any of them to work.
            Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);
            Venta venta = await servicioBBDD.ObtenerVentaActual();
            Parametro p = await servicioBBDD.ObtenerParametro(1);
            

            // empleadoLabel shows the signed-in user from DatosPublicos.usuario. The action,
            // ticket, date and client labels come from the current sale, and lblTotal shows the
            // parameter row's Total as text.
            numVehiculoLabel.Text = vehiculo.Numero;
            empleadoLabel.Text = DatosPublicos.usuario.Name;
            accionLabel.Text = venta.Accion;
            ticketLabel.Text = venta.Ticket;
            fechaTrabajoLabel.Text = venta.Fecha;
            clienteLabel.Text = venta.Cliente;
            lblTotal.Text = p.Total.ToString();
            // Both panels start hidden here, and nothing in this method makes either of them
            // visible.
            panelPrecio.IsVisible = false;
            panelSinPrecio.IsVisible = false;


            // Each loader is awaited before the next one starts, so an exception in one stops the
            // ones after it. cargarVentasActual runs last, and it is the step that decides the
            // Guiar, Masivo and Finger button states.
            await GetProductosSinPrecio();

            await cargarAlmacenes();

            await CargarFormas();

            await cargarVentasActual();
        }

        #endregion Carga pagina
        
        #region btnMasivo_Clicked

        // Pushes a new VentaMasivaPage onto the app's main page. The cast assumes MainPage is a
        // NavigationPage; any other kind of main page makes it throw InvalidCastException.
        public async void btnMasivo_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.NavigationPage navigationPage = (Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage;

            await navigationPage.Navigation.PushAsync(new VentaMasivaPage());
        }
            
        #endregion btnMasivo_Clicked
        
        #region btnFinger_Clicked

        // Prints the return ticket only on a device whose advertised data matches an address taken
        // from a first device search. Vehicle 1's UID keys both searches. The first list (puertas)
        // yields the expected address, the second list is checked device by device, and each
        // device of the second list produces one toast with its outcome.
        public async void BtnFinger_Clicked(object sender, EventArgs e)
        {
            Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);
            string uid = vehiculo.UID;
            IReadOnlyList<IDevice> puertas = null;
            string impresora_mac = "";

            // When the UID is empty, the first search is skipped, so impresora_mac stays "" and
            // puertas stays null.
            if (uid != "")
            {
                puertas = await BuscarDispositivosAsync(uid);

                foreach (IDevice puerta in puertas)
                {
                    string puerta_mac = "";
                    // Only the second advertisement record of each device is read. A device with
                    // fewer than two records leaves puerta_mac empty.
                    var parameters = puerta.AdvertisementRecords;

                    if (parameters.Count > 1)
                    {
                        var data = (-1, parameters[1].Data);

                        // Each byte becomes a space followed by two upper-case hex digits. For
                        // example, the bytes 0x0A and 0xFF give " 0A FF".
                        foreach (var pair in data.Data)
                        {
                            puerta_mac += ' ' + pair.ToString("X02");
                        }

                        // Trimming and then replacing spaces with colons turns " 0A FF" into
                        // "0A:FF".
                        puerta_mac = puerta_mac.Trim().Replace(" ", ":");
                    }

                    // This is assigned on every pass, so after the loop impresora_mac holds the
                    // value derived from the last device in the list, not the first.
                    impresora_mac = puerta_mac;

                    // In colon form every byte takes three characters except the last, so a length
                    // of 53 or more means at least 18 bytes. Substring(36, 17) takes bytes 12 to
                    // 17 (36 / 3 = 12), six bytes written as "XX:XX:XX:XX:XX:XX", and upper-cases
                    // them.
                    if (impresora_mac != null && impresora_mac.Length >= 53)
                        impresora_mac = impresora_mac.Substring(36, 17).ToUpper();

                }
            }

            // The second search uses the same UID and runs whether or not the first one ran.
            var impresoras = await BuscarDispositivosAsync(uid);

            foreach (IDevice impresora in impresoras)
            {
                string impresora_advertising = "";
                var parameters = impresora.AdvertisementRecords;

                if (parameters.Count > 1)
                {
                    // This is the same byte-to-hex conversion as in the first loop, applied to
                    // this device's second advertisement record.
                    var data = (-1, parameters[1].Data);

                    foreach (var pair in data.Data)
                    {
                        impresora_advertising += ' ' + pair.ToString("X02");
                    }

                    impresora_advertising = impresora_advertising.Trim().Replace(" ", ":");
                }

                string mensaje = "";

                // The ticket prints only when the last 17 characters (the final six bytes) equal
                // impresora_mac and the first search returned at least one device. For example,
                // data ending ":0A:1B:2C:3D:4E:5F" matches an impresora_mac of
                // "0A:1B:2C:3D:4E:5F".
                if (impresora_advertising.Length >= 17 && impresora_mac == impresora_advertising.Substring(impresora_advertising.Length - 17) && puertas.Count() > 0) 
                {
                        mensaje = "Ticket imprimiendose...";

                        // ImprimirDevolucionTarjeta returns true once all its commands have been
                        // awaited. The "printing" toast therefore shows whenever it completes
                        // without throwing.
                        bool imprimible = await ImprimirDevolucionTarjeta();
                        
                        if(imprimible)
                            DependencyService.Get<Interfaces.Mensaje>().ShortAlert(mensaje);
                        else
                            DependencyService.Get<Interfaces.Mensaje>().ShortAlert("Error al imprimir");
                }
                else
                {
                    // Every device that does not match gets this toast, including one with fewer
                    // than two records. One search can therefore show several toasts in a row.
                    mensaje = "Encienda la impresora o empareje los dispositivos por Bluetooth"; 
                    DependencyService.Get<Interfaces.Mensaje>().ShortAlert(mensaje);
                }
            }

        }
        #endregion btnFinger_Clicked
        
        #region Guiar_Clicked

        // Checks whether the vehicle's GPS module is on the expected network. If it is not, the
        // handler offers a Wi-Fi network found nearby, or falls back to an ActionSheet that
        // changes the module and its puerta. Vehicle 1's UID both selects the network and goes
        // into every value sent on.
        public async void BtnGuiar_Clicked(object sender, EventArgs e)
        {
            Acr.UserDialogs.IUserDialogs dialogs = Acr.UserDialogs.UserDialogs.Instance;

            // This alert shows first, on every tap, before any check has run.
            dialogs.Alert("Emparejar con Router");

            Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);
            string uid_vehiculo = vehiculo.UID;

            /* Comprobar si wifi actual de Módulo GPS */
            var current = Connectivity.NetworkAccess;

            // The result of salidaComando picks the branch. Only "0" starts the network search;
            // any other value goes straight to the alert saying the module is already on the main
            // network.
            string correcto = salidaComando();

            /* Si no es adecuada la red analizar */
            if (correcto == "0")
            {
                /* Encender modulo GPS y escanear redes */
                IEnumerable<string> ssids = await DependencyService.Get<Interfaces.Wifi>().GetAccessPointsAsync("adb -d  shell am broadcast -a net.dinglisch.android.tasker.ACTION_TASK -e  task_name ESCANEARWIFI");

                /* Devuelve la red adecuada o null si no se ha encontrado ninguna */
                string encontrada = await DependencyService.Get<Interfaces.Wifi>().EncontrarRedAsync(ssids, uid_vehiculo);

                // EncontrarRedAsync gives null when no network fits. Both the null case and a
                // refused confirm end in the same ActionSheet.
                if (encontrada != null)
                {
                    /* Si el cliente ha permitido modificar la red wifi guiar */
                    var result = await dialogs.ConfirmAsync("Se ha encontrado una red wifi adecuada( " + encontrada + " ), ¿conectar con esta red?");

                    if (result == true)
                    {
                        // The value is the quoted SSID, a space, the UID and then " 0". For
                        // example, SSID net1 with UID A12 gives net1 wrapped in double quotes,
                        // followed by " A12 0".
                        string value = "\"" + encontrada + "\"" + " " + uid_vehiculo + " 0";

                        // CargarWifi is not awaited, so the handler finishes right after passing
                        // the value on.
                        DependencyService.Get<Interfaces.Wifi>().CargarWifi(value);
                    }
                    else
                    {
                        // Only Aceptar runs code; Cancelar runs an empty delegate. The ActionSheet
                        // call returns at once, and its action runs later, when the user presses
                        // the button.
                        dialogs.ActionSheet(new ActionSheetConfig()
                        .SetTitle("¿Sitúe el módulo GPS en la PRIMERA red de las proximidades de Solrino y pulse aceptar?")
                        .SetDestructive("Aceptar", action: async delegate
                        {
                            // CambioGPSAsync returns a plain bool, so it finishes on the calling
                            // thread before the puerta change is considered.
                            bool permitir = CambioGPSAsync(uid_vehiculo);

                            if (permitir) {
                                // Task.Run unwraps the Task that CambioPuerta returns. The await
                                // therefore covers the whole change, including its five-second
                                // pause, and the success alert follows it.
                                await Task.Run(() =>CambioPuerta(uid_vehiculo));

                                dialogs.Alert("Módulo SOLRINO_" + uid_vehiculo + " a la red principal de Grupo Ejemplo");
                            }
                        })
                        .SetCancel("Cancelar", action: delegate { })
                    );

                    }
                }
                else
                {
                    // This is the same sheet as in the refused-confirm branch. When no suitable
                    // network was found, the user is asked right away to move the module.
                    dialogs.ActionSheet(new ActionSheetConfig()
                        .SetTitle("¿Sitúe el módulo GPS en la PRIMERA red de las proximidades de Solrino y pulse aceptar?")
                        .SetDestructive("Aceptar", action: async delegate
                        {
                            bool permitir = CambioGPSAsync(uid_vehiculo);

                            if (permitir) {
                                await Task.Run(() =>CambioPuerta(uid_vehiculo));

                                dialogs.Alert("Módulo SOLRINO_" + uid_vehiculo + " a la red principal de Grupo Ejemplo");
                            }
                        })
                        .SetCancel("Cancelar", action: delegate { })
                    );
                }
            }
            else
            {
                //Todo correcto.
                dialogs.Alert("Módulo GPS ya localizado en la red principal de Grupo Ejemplo");
            }
        }

        #endregion gui

        #region Masivo_Clicked

        // When DatosPublicos.itemsProducto has items, this clears the product table and reloads
        // the frames. With an empty list it does nothing.
        async void PickerMaterial_SelectedIndexChangedAsync(object sender, EventArgs e)
        {
            if (DatosPublicos.itemsProducto.Count() > 0)
            {
                // The loop variable is not read, so Borrar_Product_Table is awaited once per item
                // in productosListView. Cast<Frame> throws InvalidCastException if any item in the
                // list is not a Frame.
                foreach (Frame frame in productosListView.ItemsSource.Cast<Frame>())
                {
                    await servicioBBDD.Borrar_Product_Table();
                }

                // LoadFrames runs after the table is cleared. It rebuilds itemsProducto from
                // DatosPublicos.grids and rebinds the product list.
                LoadFrames();
            }

        }

        #endregion Masivo_Clicked

        #region VentasListView_ItemTapped

        // Only Frame items open ProductosPage; tapping any other kind of item does nothing. The
        // MainPage cast makes the same assumption as in btnMasivo_Clicked.
        public async void VentasListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Frame)
            {
                Xamarin.Forms.NavigationPage navigationPage = (Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage;

                await navigationPage.Navigation.PushAsync(new ProductosPage());
            }
        }

        #endregion VentasListView_ItemTapped

        #region Eventos tarjeta grande

        /* Cuando se selecciona un producto i aparece el stepper */
        public void ProductosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast directly, so an item that is not a Grid throws before any
            // layout changes.
            Grid gridSeleccionado = (Grid)e.Item;

            /* Borrar margin top en el grid que tenemos que elegir en la tarjeta grande */
            gridSeleccionado.IsVisible = false;
            gridSeleccionado.Margin = new Thickness(0, 0, 0, 0);
            gridSeleccionado.IsVisible = true;

            // The tapped grid's parent is cast to StackLayout; any other parent type throws
            // InvalidCastException.
            StackLayout stackLayout = (StackLayout)gridSeleccionado.Parent;

            /* Crear grid de la parte inferior de la tarjeta grande */
            Grid gridParteInferior = new Grid
            {
                Margin = new Thickness(0),
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    },
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                    }
            };

            /* Etiqueta que aparecerá en la parte inferior de la pagina de tarjeta grande */
            Label label = new Label
            {
                Text = "Devoluciones realizadas",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.FromHex("#1f8acaca")
            };

            /* Posición del label en el grid creado */
            Grid.SetColumn(label, 0);
            // Of all the children added to gridParteInferior in this handler, only this label gets
            // an explicit row and column. The others keep Grid's default cell, row 0 and column 0.
            Grid.SetRow(label, 0);
            gridParteInferior.Children.Add(label);
            
            /* Ultima devolución */
            Label ultimaDevolucionLbl = new Label
            {
                Text = DatosPublicos.itemsVentas[DatosPublicos.itemsVentas.Count()-1],
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.FromHex("#1f8acaca"),
                VerticalOptions = LayoutOptions.End
            };

            // The label's text is the last entry of DatosPublicos.itemsVentas, the list that
            // cargarVentasLista fills with "code, eight spaces, description" strings. With an
            // empty list the index is -1, and ArgumentOutOfRangeException is thrown before this
            // add.
            gridParteInferior.Children.Add(ultimaDevolucionLbl);

            // A white grid with one auto-height row, a star column and a fixed 100-unit column. It
            // is added to the card with no children.
            Grid gridCantidad = new Grid
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0, 5, 0),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) }
                }
            };
            
            gridParteInferior.Children.Add(gridCantidad);

            /* ListView donde se meterán los productos cogidos al principio =>itemsVentas */
            ListView ventasListView = new ListView
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.White,
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.Default
            };
            /* ListView */
            ventasListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("items"));

            // This local ventasListView hides the page's field of the same name inside this
            // method. Taps on it still reach VentasListView_ItemTapped, which acts only on Frame
            // items.
            ventasListView.ItemTapped += VentasListView_ItemTapped;

            /* Grid del listview */
            DataTemplate ventasItemTemplate = new DataTemplate(() =>
            {
                // The template builds a new grid for each row. Its two star columns are weighted
                // 250 and 150, so the first column takes 250 / 400 = 62.5% of the width.
                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = 10,
                    BackgroundColor = Color.White,
                    RowSpacing = 8,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                    new ColumnDefinition { Width = new GridLength(250, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) }
                    }
                };

                Label label1 = new Label { TextColor = Color.Black };
                // The path "." binds to the whole item, so a string item from "items" shows
                // exactly as it is.
                label1.SetBinding(Label.TextProperty, ".");

                grid.Children.Add(label1);

                Grid.SetColumn(label1, 0);

                return grid;
            });
            ventasListView.ItemTemplate = ventasItemTemplate;

            gridParteInferior.Children.Add(ventasListView);

            /* Picker de los almacenes */
            Picker pickerMaterial = new Picker
            {
                TitleColor = Color.White,
                TextColor = Color.FromRgba(255, 31, 138, 202),
                BackgroundColor = Color.FromHex("#ffffff")
            };
            /* Picker */
            pickerMaterial.SetBinding(Picker.ItemsSourceProperty, new Binding("almacenes"));
            // The items source, the display binding and the selected item all use the path
            // "almacenes". ItemDisplayBinding is evaluated on each item, not on the page's binding
            // context.
            pickerMaterial.ItemDisplayBinding = new Binding("almacenes");
            pickerMaterial.SetBinding(Picker.SelectedItemProperty, new Binding("almacenes"));

            gridParteInferior.Children.Add(pickerMaterial);

            /* Picker de las formas de pago */
            Picker pickerFormaPago = new Picker
            {
                Title = "Forma de pago",
                TitleColor = Color.White,
                BackgroundColor = Color.FromHex("#ffffff"),
                TextColor = Color.FromRgba(255, 31, 138, 202),
            };
            // This payment picker gets only a SelectedItem binding to "formasPago". No ItemsSource
            // is set for it in this handler.
            pickerFormaPago.SetBinding(Picker.SelectedItemProperty, new Binding("formasPago"));

            gridParteInferior.Children.Add(pickerFormaPago);

            /* StackLayout Cantidad + Stepper */
            StackLayout stackLayout1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // A horizontal white row that places the "Unds." label and the entry side by side,
            // with the stepper after them.
            StackLayout stackLayouRow2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            Label lblUnds = new Label
            {
                Text = "Unds.",
                TextColor = Color.FromRgba(255, 31, 138, 202),
                BackgroundColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Entry entryCantidad = new Entry
            {
                WidthRequest = 50,
                Text = "1",
                TextColor = Color.FromRgba(255, 31, 138, 202),
                Background = (Brush)new BrushTypeConverter().ConvertFromInvariantString("White"),
                HorizontalTextAlignment = TextAlignment.End
            };
            // The entry starts at "1", and its text then follows the "qty" path of the binding
            // context whenever that resolves.
            entryCantidad.SetBinding(Entry.TextProperty, new Binding("qty"));

            // No Minimum or Maximum is set, so the stepper keeps the Xamarin.Forms defaults of 0
            // to 100 and moves by 1.
            Stepper stepperCantidad = new Stepper
            {
                Increment = 1,
                HorizontalOptions = LayoutOptions.Center
            };

            // Stepper_ValueChanged writes the new value into the page's entryCantidad field, not
            // into this local entry that shares the name.
            stepperCantidad.ValueChanged += Stepper_ValueChanged;

            stepperCantidad.BackgroundColor = Color.FromRgba(255, 31, 138, 202);

            stackLayout1.Children.Add(lblUnds);
            stackLayout1.Children.Add(entryCantidad);
            stackLayouRow2.Children.Add(stackLayout1);
            stackLayouRow2.Children.Add(stepperCantidad);

            /* ListView donde se meterán los productos a los que se les ponga precio => itemsProductos*/
            ListView productosListView = new ListView();

            // The priced product list binds to "itemsProductos" on the binding context and uses a
            // blue separator.
            productosListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("itemsProductos"));

            productosListView.SeparatorColor = Color.FromHex("#1F8ACA");
            productosListView.BackgroundColor = Color.White;
            // Taps on this list come back into this same handler, which casts the tapped item to
            // Grid and builds another card.
            productosListView.ItemTapped += ProductosListView_ItemTapped;

            StackLayout stackLayoutQty = new StackLayout
            {
                Margin = new Thickness(10),
            };

            /* Grid del nuevo listview*/
            DataTemplate productosTemplate = new DataTemplate(() =>
            {
                // This uses the same 250:150 two-column layout as the sales template, with
                // "descripcion" in the left column and "cantidad" in the right.
                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White,
                    Padding = 10,
                    RowSpacing = 8,
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(250, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) }
                }
                };

                Label label1 = new Label { TextColor = Color.Black };
                label1.SetBinding(Label.TextProperty, "descripcion");
                Label label2 = new Label { TextColor = Color.Black };
                label2.SetBinding(Label.TextProperty, "cantidad");

                grid.Children.Add(label1);
                grid.Children.Add(label2);

                Grid.SetColumn(label1, 0);
                Grid.SetColumn(label2, 1);

                return grid;
            });

            productosListView.ItemTemplate = productosTemplate;

            gridParteInferior.Children.Add(productosListView);

            #region Sin Precio

            /* ListView donde se meterán los productos cogidos al principio =>itemsVentas */
            ventasListView = new ListView
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.White,
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.Default
            };

            // After the reassignment above, ventasListView refers to a second new list. It binds
            // to "items" and uses the same tap handler as the first.
            ventasListView.SetBinding(ListView.ItemsSourceProperty, new Binding("items"));

            ventasListView.ItemTapped += VentasListView_ItemTapped;

            /* Grid del listview */
            DataTemplate ventasItemTemplate1 = new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = 10,
                    BackgroundColor = Color.White,
                    RowSpacing = 8,
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(250, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) }
                }
                };

                Label label1 = new Label { TextColor = Color.Black };
                label1.SetBinding(Label.TextProperty, "descripcion");
                Label label2 = new Label { TextColor = Color.Black };
                label2.SetBinding(Label.TextProperty, "cantidad");

                grid.Children.Add(label1);
                grid.Children.Add(label2);

                Grid.SetColumn(label1, 0);
                Grid.SetColumn(label2, 1);

                return grid;
            });
            // This template is set on the page's ventasListViewSinPrecio, not on the list built
            // just above, and that page list is the one added to the card next.
            ventasListViewSinPrecio.ItemTemplate = ventasItemTemplate1;

            gridParteInferior.Children.Add(ventasListViewSinPrecio);
            
            /* Picker de los almacenes */
            Picker pickerMaterial1 = new Picker
            {
                TitleColor = Color.White,
                TextColor = Color.FromRgba(255, 31, 138, 202),
                BackgroundColor = Color.FromHex("#ffffff")
            };
            
            // This picker uses the same three "almacenes" bindings as the priced warehouse picker.
            pickerMaterial1.SetBinding(Picker.ItemsSourceProperty, new Binding("almacenes"));
            pickerMaterial1.ItemDisplayBinding = new Binding("almacenes");
            pickerMaterial1.SetBinding(Picker.SelectedItemProperty, new Binding("almacenes"));

            gridParteInferior.Children.Add(pickerMaterial1);

            /* Picker de las formas de pago */
            Picker pickerFormaPago1 = new Picker
            {
                Title = "Forma de pago",
                TitleColor = Color.White,
                BackgroundColor = Color.FromHex("#ffffff"),
                TextColor = Color.FromRgba(255, 31, 138, 202),
            };

            // This second payment picker gets no bindings at all before it is added.
            gridParteInferior.Children.Add(pickerFormaPago1);

            /* StackLayout Cantidad + Stepper */
            StackLayout stackLayout2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // Unlike stackLayouRow2, this layout keeps StackLayout's default vertical orientation,
            // so the stepper sits below the label and entry.
            StackLayout stackLayouRow4 = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            Label lblUnds1 = new Label
            {
                Text = "Unds.",
                TextColor = Color.FromRgba(255, 31, 138, 202),
                BackgroundColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            
            // Unlike the priced entry, this one has no binding and simply starts at "1".
            Entry entryCantidad1 = new Entry
            {
                WidthRequest = 50,
                Text = "1",
                TextColor = Color.FromRgba(255, 31, 138, 202),
                Background = (Brush)new BrushTypeConverter().ConvertFromInvariantString("White"),
                HorizontalTextAlignment = TextAlignment.End
            };
            
            Stepper stepperCantidad1 = new Stepper
            {
                Increment = 1,
                HorizontalOptions = LayoutOptions.Center
            };

            // StepperSinPrecio_ValueChanged writes to the page's entryCantidadSinPrecio field, not
            // to entryCantidad1.
            stepperCantidad1.ValueChanged += StepperSinPrecio_ValueChanged;

            stepperCantidad1.BackgroundColor = Color.FromRgba(255, 31, 138, 202);

            stackLayout2.Children.Add(lblUnds1);
            stackLayout2.Children.Add(entryCantidad1);
            stackLayouRow4.Children.Add(stackLayout2);
            stackLayouRow4.Children.Add(stepperCantidad1);

            /* ListView donde se meterán los productos a los que se les ponga precio => itemsProductos*/
            ListView productosListView1 = new ListView();

            productosListView1.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("itemsProductos"));

            productosListView1.SeparatorColor = Color.FromHex("#1F8ACA");
            productosListView1.BackgroundColor = Color.White;
            // This list shares the priced list's binding path "itemsProductos" and its tap
            // handler.
            productosListView1.ItemTapped += ProductosListView_ItemTapped;

            StackLayout stackLayoutQty1 = new StackLayout
            {
                Margin = new Thickness(10)
            };

            /* Grid del nuevo listview*/
            DataTemplate productosTemplate1 = new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White,
                    Padding = 10,
                    RowSpacing = 8,
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(250, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) }
                }
                };

                Label label1 = new Label { TextColor = Color.Black };
                label1.SetBinding(Label.TextProperty, "descripcion");
                Label label2 = new Label { TextColor = Color.Black };
                label2.SetBinding(Label.TextProperty, "cantidad");

                grid.Children.Add(label1);
                grid.Children.Add(label2);

                Grid.SetColumn(label1, 0);
                Grid.SetColumn(label2, 1);

                return grid;
            });

            // As with the sales list, this template is set on the page's
            // productosListViewSinPrecio, which is the list added to the card below.
            productosListViewSinPrecio.ItemTemplate = productosTemplate1;

            gridParteInferior.Children.Add(productosListViewSinPrecio);

            #endregion Sin Precio
        }

        #endregion Eventos tarjeta grande

        #endregion Eventos

        #region Metodos

        #region Imprimir impresora Bluetooth

        // Builds a ticket text file on the device one line at a time with adb shell echo commands,
        // then hands the file to a print script. The data comes from company 1, parameter row 1,
        // the current sale, vehicle 1 and the last document. Every command is awaited before the
        // next starts, so the lines land in the file in the order written here.
        public async Task<bool> ImprimirVentaTarjeta()
        {
            bool imprimible = false;

            // The company row supplies the name printed in the header. The parameter row supplies
            // the header text and the seven advertising lines printed near the end.
            Empresa empresa = await servicioBBDD.ObtenerEmpresa(1);
            Parametro parametro = await servicioBBDD.ObtenerParametro(1);

            string linea = "\n--------------------------------\n";

            string nombreempresa = empresa.Razon;
            string cabeceraimpresion = parametro.CabeceraImpresion;
            string direccionempresa = empresa.Direccion;
            int codigopostalempresa = empresa.CP;
            string publicidadimpresion1 = parametro.PublicidadImpresion1;
            string publicidadimpresion2 = parametro.PublicidadImpresion2;
            string publicidadimpresion3 = parametro.PublicidadImpresion3;
            string publicidadimpresion4 = parametro.PublicidadImpresion4;
            string publicidadimpresion5 = parametro.PublicidadImpresion5;
            string publicidadimpresion6 = parametro.PublicidadImpresion6;
            string publicidadimpresion7 = parametro.PublicidadImpresion7;

            DateTime fechaEntrada;
            fechaEntrada = DateTime.Now;
            // Day and month always get two digits, while the hour uses H and so has no leading
            // zero. For example, hour 9 and minute 7 print as 9:07.
            string fechactual = fechaEntrada.ToString("dd/MM/yyyy H:mm:ss");

            Venta ventaActual = await servicioBBDD.ObtenerVentaActual();

            Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);

            Documento documento = await servicioBBDD.ObtenerUltimoDocumento();

            char[] MyChar = { ' ' };

            string mensaje;
            string comando = "";
            string salida;

            // A single > creates or empties /sdcard/BTP.txt on the device. The commands that
            // follow use >> to append to it.
            comando = "adb shell echo Primero Imprimimos Logo > /sdcard/BTP.txt";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The logo sizes come from Dependencies.Constants in millimetres and are divided by
            // 10. A height of 40 mm gives 4, which is written into the BEGINIMAGE line as "4c#"
            // followed by the code page.
            Double LogoWidthCentimeters = Dependencies.Constants.LogoWithMm / 10;
            Double LogoHeigthtCentimeters = Dependencies.Constants.LogoHeigthMm / 10;
            int LogoCodePage = Dependencies.Constants.LogoCodePage;

            comando = "adb shell 'echo BEGINIMAGE " + LogoHeigthtCentimeters + "c#" + LogoCodePage + " >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo sdcard/eldarix.jpg >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo ENDIMAGE >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // This command also uses a single >, so BTP.txt starts over at this point. The logo
            // lines written above do not remain in the file.
            comando = "adb shell 'echo GS!1 > /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C][FourWideandTall]ELDARIX.CO[FontStandard] >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C](©2019 Valbeza Technologies) >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // Each value taken from the database passes through TextoSeguro before it is placed
            // inside the single-quoted shell command.
            comando = "adb shell 'echo [C]" + TextoSeguro(nombreempresa) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(cabeceraimpresion) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]TARJETA DE PAGO SEGURO >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]-------------------------------- >> /sdcard/BTP.txt'";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // Unlike the commands around it, this one wraps neither the echo nor its redirect in
            // single quotes.
            comando = "adb shell echo [C]Cliente: " + TextoSeguro(ventaActual.Cliente) + " >> /sdcard/BTP.txt";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(DatosPublicos.usuario.Name) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]Matricula: " + TextoSeguro(ventaActual.Matricula) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]Localizador: " + TextoSeguro(vehiculo.UID) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(cabeceraimpresion) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]-------------------------------- >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]DESIGNATION           AMOUNT     >>/sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            mensaje = "DESIGNATION           AMOUNT";

            // The total line is fixed text; no sum is computed from the sale lines.
            comando = "adb shell 'echo [L]TOTAL        :         X€>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + fechactual + " >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // documento is whatever ObtenerUltimoDocumento returns, and its Numero prints under
            // the date and time.
            comando = "adb shell 'echo [C]" + TextoSeguro(documento.Numero) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]------------------------------->> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]. PAYMENT DETAILS :         = REF.:123456>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]   VISA 123456             >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]contactless:932883749230   >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]CONDICIONES DE DEVOLUCIÓN  >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion1) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion2) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Firma : X____________________>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Ref.TICKET: " + TextoSeguro(publicidadimpresion3) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]ELDARIX.CO y IXRAVEX :" + TextoSeguro(publicidadimpresion4) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]                   " + TextoSeguro(publicidadimpresion5) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]------------------------------- >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion6) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion7) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]_______________________________ >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The merchant, terminal, card and code lines from here on are fixed texts; none of
            // them comes from the database or the page.
            comando = "adb shell 'echo [C]MERCHANT: 1XXXXX           TERMINAL: 0001349043 >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]REF XXXXXX                 CTLS NFC NO CVM >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]TOTAL EUR :              XXX.XX>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]VISA                CR:DBT:CTLS NFC AC:XXXXXX >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]AID: 834037284403724830    APLI:VISA >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Codigo OPE: 23810323710231093283--0012>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]GRACIAS :23810323710231093283--0012>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]ELDARIX.CO              Page112 >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]&[C256]&e2V4dGVuc2libGVJRCI6IkNOR1MiLCJtZXNzYWdlUXVldWUiOlsiWEZGRCIsIlhGMDEiLCJYRjMwIiwiWEZBNCIsIlhGMzEiLCJYRjMzIiwiWEZFNSIsIlhGMzIiLCJYRkY5Il0sIm1lc3NhZ2UiOnsiWEZGRCI6WyIwMTAwNjAiLCIzMjQxZjIzOGQ3NDc4M2EwNzUxNzE3MDM2OTZkODdiNGE2NzRlNTIyODkzMWNkNDZmZTIyOTQ3ZGMwNjM0NTUyIiwiIiwiIiwiIiwiSUdMVV9WX0NORzMtQyA1PjI4LjEwLjE5IiwiQ05HUyIsIiIsIjEyMzQ1NiIsIiIsIiJdLCJYRjAxIjpbIlZJU0EgQ1JFRElUTyIsIkExMDAwMDAwMjI4NTA2MCIsIjEzVklTQVNUT1JFIiwiNTMyMCIsIiIsIiIsIiIsIjEyMyJdLCJYRjMwIjpbIk1BTlVBTCIsIjEyMzQ1NiIsIjMyNDFmMjM4ZDc0NzgzYTA3NTE3MTcwMzY5NmQ4N2I0YTY3NGU1MjI4OTMxY2Q0NmZlMjI5NDdkYzA2MzQ1NTIiLCIiLCIiXSwiWEZBNCI6WyIwLjI1IiwiMjAxOTA3MjgxMDU4MzgiXSwiWEYzMSI6WyIwMCIsIk1BU1RFUkNBUkQiLCI1MTY2MiIsIjEyMzQ1NiIsIjMyNDFmMjM4ZDc0NzgzYTA3NTE3MTcwMzY5NmQ4N2I0YTY3NGU1MjI4OTMxY2Q0NmZlMjI5NDdkYzA2MzQ1NTIiLCIifV0sIlhGMzIiOltdLCJYRjMzIjpbIkFTU0lTVElEQSBTIEFERSIsIisnMF0sIlhGRTUiOlsiQjYxM0IiLCJiNjEzYjAwMG0xMDYiXX19fQ==&>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE] >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // This echo has no redirect, so its text goes to the command output and not into
            // BTP.txt.
            comando = "adb shell 'echo [C][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2] '";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The outputs of ls and cat are stored in salida and overwritten by the next command,
            // so neither affects the result.
            comando = "adb shell ls /storage/emulated/0";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell cat /sdcard/BTP.txt";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // Inside the device shell, the backtick part is replaced by the contents of BTP.txt
            // and cut.txt, joined onto the print script's command line.
            comando = "adb shell '/data/user/0/com.dantsu.escposprintersample/files/printer-commands.sh`cat /sdcard/BTP.txt /sdcard/cut.txt`'";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The result becomes true once every command has been awaited; no command output is
            // checked along the way.
            imprimible = true;

            return imprimible;
        }

        #endregion Imprimir impreso Bluetooth

        #region Imprimir Devolucion Tarjeta
        // Runs the same command sequence as ImprimirVentaTarjeta, with the same fixed texts and
        // the same file. BtnFinger_Clicked calls this version once the printer address matches.
        public async Task<bool> ImprimirDevolucionTarjeta()
        {
            bool imprimible = false;

            // As in the sale version, company 1 and parameter row 1 must exist, or reading their
            // fields throws before any command runs.
            Empresa empresa = await servicioBBDD.ObtenerEmpresa(1);
            Parametro parametro = await servicioBBDD.ObtenerParametro(1);

            string linea = "\n--------------------------------\n";

            string nombreempresa = empresa.Razon;
            string cabeceraimpresion = parametro.CabeceraImpresion;
            string direccionempresa = empresa.Direccion;
            int codigopostalempresa = empresa.CP;
            string publicidadimpresion1 = parametro.PublicidadImpresion1;
            string publicidadimpresion2 = parametro.PublicidadImpresion2;
            string publicidadimpresion3 = parametro.PublicidadImpresion3;
            string publicidadimpresion4 = parametro.PublicidadImpresion4;
            string publicidadimpresion5 = parametro.PublicidadImpresion5;
            string publicidadimpresion6 = parametro.PublicidadImpresion6;
            string publicidadimpresion7 = parametro.PublicidadImpresion7;

            DateTime fechaEntrada;
            fechaEntrada = DateTime.Now;
            string fechactual = fechaEntrada.ToString("dd/MM/yyyy H:mm:ss");

            Venta ventaActual = await servicioBBDD.ObtenerVentaActual();

            Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);

            Documento documento = await servicioBBDD.ObtenerUltimoDocumento();

            char[] MyChar = { ' ' };

            string mensaje;
            string comando = "";
            string salida;

            // Empties or creates BTP.txt, as at the start of the sale version.
            comando = "adb shell echo Primero Imprimimos Logo > /sdcard/BTP.txt";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            Double LogoWidthCentimeters = Dependencies.Constants.LogoWithMm / 10;
            Double LogoHeigthtCentimeters = Dependencies.Constants.LogoHeigthMm / 10;
            int LogoCodePage = Dependencies.Constants.LogoCodePage;

            comando = "adb shell 'echo BEGINIMAGE " + LogoHeigthtCentimeters + "c#" + LogoCodePage + " >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo sdcard/eldarix.jpg >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo ENDIMAGE >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The single > empties BTP.txt again here, exactly as in the sale version, so only the
            // lines after this one stay in the file.
            comando = "adb shell 'echo GS!1 > /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C][FourWideandTall]ELDARIX.CO[FontStandard] >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C](©2019 Valbeza Technologies) >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(nombreempresa) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(cabeceraimpresion) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]TARJETA DE PAGO SEGURO >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]-------------------------------- >> /sdcard/BTP.txt'";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // This line is unquoted, just like its counterpart in the sale version.
            comando = "adb shell echo [C]Cliente: " + TextoSeguro(ventaActual.Cliente) + " >> /sdcard/BTP.txt";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(DatosPublicos.usuario.Name) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]Matricula: " + TextoSeguro(ventaActual.Matricula) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]Localizador: " + TextoSeguro(vehiculo.UID) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(cabeceraimpresion) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]-------------------------------- >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]DESIGNATION           AMOUNT     >>/sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            mensaje = "DESIGNATION           AMOUNT";

            comando = "adb shell 'echo [L]TOTAL        :         X€>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + fechactual + " >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]" + TextoSeguro(documento.Numero) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]------------------------------->> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]. PAYMENT DETAILS :         = REF.:123456>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]   VISA 123456             >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]contactless:932883749230   >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]CONDICIONES DE DEVOLUCIÓN  >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion1) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion2) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Firma : X____________________>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Ref.TICKET: " + TextoSeguro(publicidadimpresion3) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]ELDARIX.CO y IXRAVEX :" + TextoSeguro(publicidadimpresion4) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]                   " + TextoSeguro(publicidadimpresion5) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]------------------------------- >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion6) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]" + TextoSeguro(publicidadimpresion7) + ">> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]_______________________________ >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]MERCHANT: 1XXXXX           TERMINAL: 0001349043 >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]REF XXXXXX                 CTLS NFC NO CVM >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]TOTAL EUR :              XXX.XX>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]VISA                CR:DBT:CTLS NFC AC:XXXXXX >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]AID: 834037284403724830    APLI:VISA >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]Codigo OPE: 23810323710231093283--0012>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]GRACIAS :23810323710231093283--0012>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C]ELDARIX.CO              Page112 >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [L]&[C256]&e2V4dGVuc2libGVJRCI6IkNOR1MiLCJtZXNzYWdlUXVldWUiOlsiWEZGRCIsIlhGMDEiLCJYRjMwIiwiWEZBNCIsIlhGMzEiLCJYRjMzIiwiWEZFNSIsIlhGMzIiLCJYRkY5Il0sIm1lc3NhZ2UiOnsiWEZGRCI6WyIwMTAwNjAiLCIzMjQxZjIzOGQ3NDc4M2EwNzUxNzE3MDM2OTZkODdiNGE2NzRlNTIyODkzMWNkNDZmZTIyOTQ3ZGMwNjM0NTUyIiwiIiwiIiwiIiwiSUdMVV9WX0NORzMtQyA1PjI4LjEwLjE5IiwiQ05HUyIsIiIsIjEyMzQ1NiIsIiIsIiJdLCJYRjAxIjpbIlZJU0EgQ1JFRElUTyIsIkExMDAwMDAwMjI4NTA2MCIsIjEzVklTQVNUT1JFIiwiNTMyMCIsIiIsIiIsIiIsIjEyMyJdLCJYRjMwIjpbIk1BTlVBTCIsIjEyMzQ1NiIsIjMyNDFmMjM4ZDc0NzgzYTA3NTE3MTcwMzY5NmQ4N2I0YTY3NGU1MjI4OTMxY2Q0NmZlMjI5NDdkYzA2MzQ1NTIiLCIiLCIiXSwiWEZBNCI6WyIwLjI1IiwiMjAxOTA3MjgxMDU4MzgiXSwiWEYzMSI6WyIwMCIsIk1BU1RFUkNBUkQiLCI1MTY2MiIsIjEyMzQ1NiIsIjMyNDFmMjM4ZDc0NzgzYTA3NTE3MTcwMzY5NmQ4N2I0YTY3NGU1MjI4OTMxY2Q0NmZlMjI5NDdkYzA2MzQ1NTIiLCIifV0sIlhGMzIiOltdLCJYRjMzIjpbIkFTU0lTVElEQSBTIEFERSIsIisnMF0sIlhGRTUiOlsiQjYxM0IiLCJiNjEzYjAwMG0xMDYiXX19fQ==&>> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell 'echo [C][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE][CHINE] >> /sdcard/BTP.txt'";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // No redirect, so this text goes to the command output rather than into BTP.txt.
            comando = "adb shell 'echo [C][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2][CHIT2] '";
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell ls /storage/emulated/0";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            comando = "adb shell cat /sdcard/BTP.txt";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // The print script receives the contents of BTP.txt and cut.txt through the backtick
            // expansion in the device shell.
            comando = "adb shell '/data/user/0/com.dantsu.escposprintersample/files/printer-commands.sh`cat /sdcard/BTP.txt /sdcard/cut.txt`'";

            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // As in the sale version, true is returned whatever the commands printed.
            imprimible = true;

            return imprimible;
        }

        #endregion Imprimir impreso Bluetooth

        #region Almacenes

        // Loads every warehouse and parameter row 1. The list goes to the no-price panel's picker
        // or the priced panel's picker, and each item shows its Descripcion.
        async Task cargarAlmacenes()
        {
            List<Almacen> almacenes = await servicioBBDD.GetalmacenesAsync();
            Parametro parametro = await servicioBBDD.ObtenerParametro(1);

            // ConPrecio is compared as text. Only the exact string "0" selects the no-price
            // controls; any other value, including "" or null, counts as priced.
            if (parametro.ConPrecio == "0")
            {
                pickerMaterialSinPrecio.ItemsSource = almacenes;
                pickerMaterialSinPrecio.ItemDisplayBinding = new Binding("Descripcion");
            }
            else
            {
                pickerMaterial.ItemsSource = almacenes;
                pickerMaterial.ItemDisplayBinding = new Binding("Descripcion");
            }
        }

        #endregion Almacenes

        #region Cambio a la puerta GPS Cliente

        // Reads the wlan0 address, looks up the address of the puerta's API, and posts this
        // vehicle's guide network settings to its editarPuerta endpoint. On the exact success
        // reply it waits five seconds, sends the same POST again and then calls respuesta. Each
        // step waits for the one before it.
        public async Task CambioPuerta(string uid_vehiculo) {

            string codigoPuerta = "";

            // The shell filters ifconfig's output down to the line that carries wlan0's IPv4
            // address.
            string comando = "adb  shell ifconfig wlan0 | grep 'inet addr'";

            string salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            // Only output containing "inet addr:" is passed to ObtenerNumeroPuerta. Without it,
            // codigoPuerta stays "" and the lookup and POST still run.
            int pos = salida.IndexOf("inet addr:");

            if (pos != -1)
            {
                codigoPuerta = ObtenerNumeroPuerta(salida);
            }

            //obtenemos la ip por defecto de la puerta: sed '73!d'
			comando = "nslookup eldarix.co | sed '73!d' | awk '{print $2}';";

            // awk keeps the second field of the single line that sed leaves, and FirstWord then
            // reduces that output to its first word.
            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

            string ip = FirstWord(salida);

                        // An empty or null address skips the POST, and the method returns without
                        // any further command.
                        if (ip != "" && ip != null)
                        {
                            // IpPrincipal holds the vehicle UID, so ssidGuia and uidCliente are
                            // both built from the same value.
                            string IpPrincipal = uid_vehiculo;

                            // The guide SSID is built as "ELDARIX_" plus the vehicle UID. For
                            // example, UID "A12" gives ssidGuia=ELDARIX_A12.
                            comando = "curl -X POST -F 'kind=A' -F 'ssidGuia=ELDARIX_" + TextoSeguro(IpPrincipal) + "' -F 'uidCliente=" + TextoSeguro(uid_vehiculo) + "' " + TextoSeguro(ip) + "/api/editarPuerta";

                            // The curl command runs through the same ICommand service, and its
                            // reply text comes back as salida.
                            salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

                            // Only this exact reply counts as success. Any other text, even with
                            // different accents or spacing, ends the method after the first POST.
                            if (salida == "Config wifi guía cambiada")
                            {
                                //Para q la puerta y el GpS cliente conecten
                                await Task.Delay(5000);

                                // comando has not changed since the first POST, so the same
                                // request is sent a second time after the pause.
                                salida = await DependencyService.Get<Interfaces.ICommand>().RunComandoAsync(comando);

                                // respuesta receives the wlan0 code, the looked-up address and the
                                // UID. Its result replaces salida and is not read afterwards.
                                salida = respuesta(codigoPuerta, ip, uid_vehiculo);
                            }
                        }
        }

        #endregion Cambio a la puerta GPS Cliente

        #region Carga Formas de Pago

        // Follows the same pattern as cargarAlmacenes, for payment forms. ConPrecio "0" fills the
        // no-price picker, and any other value fills the priced one, each showing Descripcion.
        async Task CargarFormas()
        {
            List<FormaPago> formas = await servicioBBDD.GetformaspagoAsync();
            Parametro parametro = await servicioBBDD.ObtenerParametro(1);

            if (parametro.ConPrecio == "0")
            {
                pickerFormaPagoSinPrecio.ItemsSource = formas;
                pickerFormaPagoSinPrecio.ItemDisplayBinding = new Binding("Descripcion");
            }
            else
            {

                pickerFormaPago.ItemsSource = formas;
                pickerFormaPago.ItemDisplayBinding = new Binding("Descripcion");
            }
        }

        #endregion Carga Formas de Pago

        #region cargarVentasActual

        // Fills the sales list and sets the Guiar, Masivo and Finger buttons. With ConPrecio "0",
        // only the no-price list is filled. Otherwise, completed sales are first pruned to vehicle
        // 1's UID, then the priced list is filled and cargarVentasLista builds the strings shown
        // on the product card.
        async Task cargarVentasActual()
        {
            List<Venta> versiones = await servicioBBDD.GetventasAsync();
            Parametro parametro = await servicioBBDD.ObtenerParametro(1);
            

            if (parametro.ConPrecio == "0")
            {
                ventasListViewSinPrecio.ItemsSource = versiones;

                // Assigning a non-null list makes this test true. Guiar and Masivo are therefore
                // disabled whenever GetventasAsync returns a list, even an empty one.
                if (ventasListViewSinPrecio.ItemsSource != null)
                {
                    btnGuiar.IsEnabled = false;
                    btnMasivo.IsEnabled = false;
                }

                // In the no-price branch, the print button is enabled without looking at how many
                // sales there are.
                btnFinger.IsEnabled = true;
            }
            else
            {
                Vehiculo vehiculo = await servicioBBDD.ObtenerVehiculo(1);

                List<VentaRealizada> ventaRealizadas = await servicioBBDD.ObtenerVentaRealizada();

                // Completed sales whose UID differs from vehicle 1's are deleted one at a time,
                // each awaited; those with the same UID stay.
                foreach (VentaRealizada vr in ventaRealizadas)
                {
                    if (vr.UID != vehiculo.UID) {
                        await servicioBBDD.Delete_VentaRealizada(vr);
                    }
                }

                ventasListView.ItemsSource = versiones;


                // Printing depends on the sale count: 0 sales disables the button, and 1 or more
                // enables it.
                if (versiones.Count() == 0)
                {
                    btnFinger.IsEnabled = false;
                }
                else
                {
                    btnFinger.IsEnabled = true;
                }

                // As in the no-price branch, a non-null list disables Guiar and Masivo.
                if (ventasListView.ItemsSource != null)
                {
                    btnGuiar.IsEnabled = false;
                    btnMasivo.IsEnabled = false;
                }

                // This is awaited last, so DatosPublicos.itemsVentas is filled by the time
                // OnAppearing finishes.
                await cargarVentasLista();
            }
        }

        #endregion cargarVentasActual

        #region LoadFrames

        // Rebuilds DatosPublicos.itemsProducto from DatosPublicos.grids and makes it the product
        // list's source. When grids is null or empty, the list ends up empty but is still
        // assigned.
        void LoadFrames()
        {
            /* Llena la lista vacía con los frames */
            DatosPublicos.itemsProducto.Clear();


            if (DatosPublicos.grids != null && DatosPublicos.grids.Count() > 0)
            {
                foreach (Frame frame in DatosPublicos.grids)
                {
                    DatosPublicos.itemsProducto.Add(frame);
                }
            }
            productosListView.ItemsSource = DatosPublicos.itemsProducto;
        }

        #endregion LoadFrames

        #region cargarVentasLista

        // Turns each selected product into one display string: column 1 of the product row, eight
        // spaces, then column 2 cut to 30 characters.
        public async Task cargarVentasLista()
        {
            List<string> datos = new List<string>();
            DataTable dt;

            string str1;
            string str2;
            string str3;

            DataTable dtProductos = await servicioBBDD.ObtenerSeleccionados();

            foreach (DataRow dr in dtProductos.Rows)
            {
                // Column 0 of each selected row is unboxed with (int) and passed as the product
                // id, so it must hold an int.
                dt = await servicioBBDD.ObtenerProducto((int)dr[0]);

                // A lookup that returns no row or more than one row is skipped, so that product
                // adds no string.
                if (dt.Rows.Count == 1)
                {
                    foreach (DataRow row in dt.Rows)
                    {

                        str1 = row[1].ToString();
                        str2 = row[2].ToString();

                        // Longer descriptions are cut. A 42-character description keeps its first
                        // 30 characters, and one of 30 or fewer is kept whole.
                        if (str2.Length > 30)
                        {
                            str3 = str2.Substring(0, 30);
                        }
                        else
                        {
                            str3 = str2;
                        }
                        datos.Add(str1 + "        " + str3);
                    }

                    // itemsVentas is set to the same datos list on each match, so after the loop
                    // it holds every string built. If no product matched, it keeps whatever it
                    // held before.
                    DatosPublicos.itemsVentas = datos;
                }
            }
        }

        #endregion cargarVentasLista

        #region GetProductosSinPrecio

        // Rebuilds the no-price product data. Each product gets a purchase grid labelled with its
        // description, plus text lines of "warehouse description, space, quantity" for its rows in
        // warehouses 1 and 2. Both public lists are cleared first, so each call replaces the
        // earlier results.
        public async Task GetProductosSinPrecio()
        {
            DatosPublicos.itemsProductosSinPrecio.Clear();
            DatosPublicos.listaProductosSinPrecio.Clear();

            List<Producto> productos = await servicioBBDD.GetproductosAsync();

            foreach (Producto p in productos)
            {
                // CrearGridCompra returns a grid whose first child is the description label; that
                // child is cast to Label and filled below.
                Grid grid = CrearGridCompra();
                // ObtenerProductos_Almacenes returns the product's rows per warehouse, and the
                // loop below reads column 1 of each row as a quantity.
                DataTable dt = await servicioBBDD.ObtenerProductos_Almacenes(p.IdProducto);

                /* Descripción del producto */
                Label label = (Label)grid.Children[0];
                label.Text = p.Descripcion;
                label.TextColor = Color.FromRgba(255, 31, 138, 202);

                string a;

                /* Cojo los items de esta manera, primero los dos primeros y luego
                la lista de arriba se mueve. Es decir, item 0 + item 1 (guardar). A la lista le sumamos
                -1 a cada elemento
                y cojemos la 0 + 1 (que antes han sido la 1 + 2 y ahora es la 0 + 1). De manera que
                si estan 5 elementos, nos quedan 4 al final*/

                while (dt.Rows.Count > 0)
                {

                    // With two or more rows, row 1 decides the next step: a row for the same
                    // product is merged into row 0, and a row for any other product ends this
                    // product.
                    if (dt.Rows.Count > 1)
                    {
                        a = dt.Rows[1].ItemArray[1].ToString();

                        /* Si el mismo producto (count > 1 => es el mismo producto que el principio)
                         en distintas almacenes*/
                        if (p.IdProducto.ToString() == dt.Rows[1].ItemArray[0].ToString())
                        {
                            // Both quantities are parsed from text as int, summed, and written
                            // back into row 0 as Int64. For example, rows holding 3 and 4 leave
                            // row 0 at 7. A non-numeric quantity throws FormatException.
                            var res = (int.Parse(dt.Rows[0].ItemArray[1].ToString()) + int.Parse(a));

                            dt.Rows[0].SetField<Int64>(1, res);

                            // Deleting row 1 and then calling AcceptChanges removes it from Rows,
                            // so the next pass reads the following row as row 1.
                            dt.Rows[1].Delete();
                            dt.AcceptChanges();
                        }
                        else
                        {
                            /* El PDA */

                            DataRow[] datos = dt.Select("id_almacen = '1'");

                            // Rows with id_almacen 1 are listed first, then those with 2; rows of
                            // any other warehouse add no line.
                            foreach (DataRow dr in datos)
                            {
                                // Column 0 of the row is passed as the warehouse id. The line is
                                // that warehouse's Descripcion, a space and column 1; for example,
                                // a description Furgoneta with quantity 7 gives "Furgoneta 7".
                                Almacen almacen1 = await servicioBBDD.ObtenerAlmacen((int)dr[0]);

                                string almacen = "";

                                almacen = almacen1.Descripcion + " " + dr[1];
                                // Trim drops the trailing space when column 1 is empty.
                                DatosPublicos.itemsProductosSinPrecio.Add(almacen.Trim());

                            }

                            /* Vehículo */

                            DataRow[] datos1 = dt.Select("id_almacen = '2'");

                            foreach (DataRow dr in datos1)
                            {
                                Almacen almacen1 = await servicioBBDD.ObtenerAlmacen((int)dr[0]);

                                string almacen = "";

                                almacen = almacen1.Descripcion + " " + dr[1];
                                DatosPublicos.itemsProductosSinPrecio.Add(almacen.Trim());

                            }

                             // One clone of the product grid is added for this product, and break
                             // then leaves the while loop.
                             DatosPublicos.listaProductosSinPrecio.Add((Grid)grid.Clone());

                            break;
                        }

                    }
                    else
                    {

                        /* El PDA */

                        DataRow[] datos = dt.Select("id_almacen = '1'");

                        // With a single row, the same two warehouse filters run on it before the
                        // grid clone is added and the loop ends.
                        foreach (DataRow dr in datos)
                        {
                            Almacen almacen1 = await servicioBBDD.ObtenerAlmacen((int)dr[0]);

                            string almacen = "";

                            almacen = almacen1.Descripcion + " " + dr[1];
                            DatosPublicos.itemsProductosSinPrecio.Add(almacen.Trim());

                        }

                        /* Vehículo */

                        DataRow[] datos1 = dt.Select("id_almacen = '2'");

                        foreach (DataRow dr in datos1)
                        {
                            Almacen almacen1 = await servicioBBDD.ObtenerAlmacen((int)dr[0]);

                            string almacen = "";

                            almacen = almacen1.Descripcion + " " + dr[1];
                            DatosPublicos.itemsProductosSinPrecio.Add(almacen.Trim());

                        }

                         // As in the two-row case, one grid clone is added per product before
                         // break.
                         DatosPublicos.listaProductosSinPrecio.Add((Grid)grid.Clone());

                        break;
                    }


                    DatosPublicos.listaProductosSinPrecio.Add((Grid)grid.Clone());
                    dt.Rows[0].Delete();
                    dt.Rows[1].Delete();
                }
            }
        }
        #endregion GetProductosSinPrecio
        
        #region VentasListView_ItemTapped

        #endregion VentasListView_ItemTapped

        #region ObtenerSeleccionadoAlmacen

        // Reads the settings table. When it has exactly one row, column 11 of that row is unboxed
        // as an int into pos.
        async Task<int> ObtenerSeleccionadoAlmacen()
        {
            int pos;

            DataTable dt = await servicioBBDD.ObtenerAjustes();

            // A table with zero rows, or with more than one, takes the empty branch, and no column
            // is read.
            if(dt.Rows.Count == 1)
            {
                foreach(DataRow dr in dt.Rows)
                {
                    pos = (int)dr[11];
                }

            }
            else
            {

            }

            return 1;
        }

        #endregion ObtenerSeleccionadoAlmacen

        #endregion Metodos

// ---- from DevolucionPage.PlantillaVenta.cs ----
        /// <summary>
        /// Representa la interfaz de usuario para ingresar una devolución.
        /// </summary>
        public DevolucionPage()
        {
            // InitializeComponent creates the XAML controls that the other members use by name,
            // such as the list views, pickers, entries and buttons. The constructor that takes a
            // client, an action and a ticket chains to this one through this(), so those controls
            // exist before it sets their templates.
            this.InitializeComponent();
        }
