// Kept out of the build (see README, "Left out of the build"). From VntasConsultasPage.xaml.cs: a PHP web-service
// client (PeticionConsultaVentas, ConstruirCarouselda, ConsultaServidorWeb) and OnCaptureClicked, which need types and
// members that exist nowhere in this tree, and a constructor and BtnFinger_Clicked that repeat the page's own (built in
// VentasConsultaPage.xaml.cs). From VentasConsultaPage.PlantillaVenta.cs: a constructor that repeats the same built one.

// ---- from VntasConsultasPage.xaml.cs ----
        public static string PeticionConsultaVentas()
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create
                (Constantes.URL_WEBSERVICE + "Zalbetro/ws_consulta/f_consulta_ventas.php");

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            string pardatos = "empresaId=" + Constantes.empresaLogueada + "&empleadoId=" +
                VntasConsultasPage.empleadoLogueado.ToString() +
                "&fecha_ocupacion=" + Constantes.ObtenerFechaHoraActualMYSQL();

            // Encoded as ASCII, so any non-ASCII character in the values is replaced before
            // sending.
            var data = Encoding.ASCII.GetBytes(pardatos);

            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            var response = (System.Net.HttpWebResponse)request.GetResponse();

            // The whole response body is returned as raw text, with no check of the status code.
            var responseString = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();

            return responseString;
        }
        /// <summary>
        /// Deserialises the response and fills the static labels and carousel; it touches UI
        /// controls, so it has to run on the UI thread.
        /// </summary>
        public static void ConstruirCarouselda(byte[] bDatosJson)
        {
            //  Obtengo el array de los datos de consulta de ventas
            string jsonData = System.Text.Encoding.Default.GetString(bDatosJson);
            // If the text is not valid JSON this throws, and ConsultaServidorWeb then shows the
            // lost-connection page.
            ListadoConductoresConsultaOerga jsonListado = JsonConvert.DeserializeObject<ListadoConductoresConsultaOerga>(jsonData);

            //  Cargo en control datos generales
            empleadoLabel.Text = jsonListado.empleado;
            numVehiculoLabel.Text = jsonListado.num_vehiculo;
            fechaTrabajoLabel.Text = jsonListado.fecha_trabajo;
            lblTotal.Text = jsonListado.Debe.ToString();
            lblTotalVale.Text = jsonListado.Haber.ToString();
            // Zero or negative pending amounts are both shown as "0".
            if (jsonListado.Pendiente>0)
                lblTotalPendiente.Text = jsonListado.Pendiente.ToString();
            else
                lblTotalPendiente.Text = "0";
            lblTotalCobrado.Text = jsonListado.Cobrado.ToString();

            //  Limpiar objeto
            carouselConductores.ItemsSource = null;

            //  Lo copio en el objeto listado de ventas
            carouselConductores.ItemsSource = jsonListado.ventas;
        }
        /// <summary>
        /// Any exception (network, HTTP or JSON) ends on the lost-connection modal, so that page
        /// also stands for server and parse errors.
        /// </summary>
        public static async Task ConsultaServidorWeb()
        {
            try
            {
                //  Comprobar si hay internet activo
                var current = Connectivity.NetworkAccess;

                if (current == NetworkAccess.Internet)
                {
                    // The request blocks, so it runs on a worker thread; the await comes back on
                    // the UI thread before the carousel is built.
                    byte[] bDatosJson = await Task.Run(() => Encoding.UTF8.GetBytes(PeticionConsultaVentas()));

                    ConstruirCarouselda(bDatosJson);

                    // Brings the carousel back to the first sale after a new result is loaded.
                    carouselConductores.CurrentItem = 0;
                }
                else
                {
                    // Pagina para mostrar error cuando no hay conexion
                    await Application.Current.MainPage.Navigation.PushModalAsync(
                        new Paginas.ManejoErrores.LostConnection(), true);
                }
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                Console.WriteLine(error);
                //  Pagina para mostrar error cuando no hay conexion
                await Application.Current.MainPage.Navigation.PushModalAsync(
                    new Paginas.ManejoErrores.LostConnection(), true);
            }
        }

        //  Constructor
        public VntasConsultasPage()
        {
            InitializeComponent();

            // Each new page instance asks for the fingerprint again, even though the flag is
            // static and shared.
            VntasConsultasPage.TouchAutori = false;
        }


        //  EVENTOS
        private async void OnCaptureClicked(object sender, EventArgs e)
        {
            root.Content = carouselConductores;
        }

        private async  void BtnFinger_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Once a check succeeds, later taps skip the prompt until a new page resets
                // TouchAutori.
                var autenticado = await HuellaDigital();

                if (autenticado)
                {
                    //  Miro si hay conexión a internet para lanzar la consulta
                    await ConsultaServidorWeb();
                }
                else
                {
                    //  Pagina para mostrar error cuando no se autoriza la huella
                    await Application.Current.MainPage.Navigation.PushModalAsync(
                        new Paginas.ManejoErrores.ErrorTouchNoAutorizado(), true);
                }
            }
            catch
            {
            }

        }
    }

// ---- from VentasConsultaPage.PlantillaVenta.cs ----
        public VntasConsultasPage()
        {
            InitializeComponent();
        }
