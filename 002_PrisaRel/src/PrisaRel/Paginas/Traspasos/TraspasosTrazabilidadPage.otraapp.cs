// Kept out of the build (see README, "Left out of the build"). From TraspasosTrazabilidadPage.Vista.cs: an SAP client
// constructor and a log helper, which need types that exist nowhere in this tree; that constructor and
// TraspasosListView_ItemTapped repeat the page's own.

// ---- from TraspasosTrazabilidadPage.Vista.cs ----
        public TraspasosTrazabilidadPage() 
        {
            InitializeComponent();

            // Recuperar los traspasos del día 
            ServiceSAP us = new ServiceSAP(Configuracion.GetValue("SOCIEDAD"));
            ObservableCollection<Traspaso> ts = us.getTraspasosEmpleado(Configuracion.GetValue("USUARIO"));
            AddLog("Count = " + ts.Count );

            lblTotal.Text = ts.Count.ToString();

            // Actualizar fecha y vehículo
            if ( ts.Count > 0)
            {
                // The first transfer's date is the reference. One differing date is enough to show
                // "Varias fechas", so the loop stops at the first mismatch.
                DateTime fecha = ts[0].FECHA_CONTABILIZACION;
                Boolean encFecha = false;
                foreach( Traspaso t in ts)
                {
                    if ( t.FECHA_CONTABILIZACION != fecha)
                    {
                        encFecha = true;
                        break;
                    }
                }
                if (encFecha)
                {
                    fechaTrabajoLabel.Text = "Varias fechas";
                }
                else
                {
                    // The text always says "(hoy)" when the dates agree, even if the shared date
                    // is not today.
                    fechaTrabajoLabel.Text = fecha.ToShortDateString() + " (hoy)";
                }

                // The vehicle is taken from the first transfer only. With no transfers, the
                // vehicle and date labels keep their placeholder text.
                numVehiculoLabel.Text = ts[0].VEHICULO;
            }

            traspasosListView.ItemsSource = ts;

            Almacenes aAlmacenes = new Almacenes();
            AddLog("aAlmacenes OK");
            
            ObservableCollection<DatosComboBox> data = new ObservableCollection<DatosComboBox>();
            // GetList() is called twice, once for logging and once to fill the pickers.
            aAlmacenes.GetList().ForEach(e => AddLog("Almacen " + e.Item1) );
            aAlmacenes.GetList().ForEach(e => data.Add(new DatosComboBox() { idCombo = e.Item1, descripcion = e.Item2 }));

            //Le añadimos elementos a los string
            PickerAlmacenOrigen.ItemsSource = data;
            PickerAlmacenOrigen.ItemDisplayBinding = new Binding("descripcion");

            // Both pickers share one collection, so adding to or removing from it changes the
            // options in both.
            PickerAlmacenDestino.ItemsSource = data;
            PickerAlmacenDestino.ItemDisplayBinding = new Binding("descripcion");
            AddLog("Pickers");

            // Only the first warehouse's products are loaded, so the product picker starts tied to
            // that entry whichever warehouse is picked later. If the warehouse list is empty,
            // data[0] throws.
            PickerProducto.ItemsSource = Clases.Productos.getProductos(data[0].idCombo);
        }


        /// <summary>
        /// Every entry is logged under the page name "TraspasosPage", stamped with the local time.
        /// </summary>
        private void AddLog(String texto)
        {
            Log log = new Log();
            log.TIMESTAMP = DateTime.Now;
            log.PAGINA = "TraspasosPage";
            log.EVENTO = texto;
            log.MensajeLog();
        }

        private void TraspasosListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection after a tap keeps a row from staying highlighted and lets the
            // same row be tapped again.
            if (((ListView)sender).SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null; // Anulamos la selección en la lista
            }
        }
