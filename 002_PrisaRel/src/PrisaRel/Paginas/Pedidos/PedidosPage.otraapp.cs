// Kept out of the build (see README, "Left out of the build"). From PedidosPage.PlantillaProductoRegistrado.cs: a SOAP client (a
// constructor PedidosPage(), its loaders and handlers), which needs types that exist nowhere in this tree; the page
// uses its REST logic.

// ---- from PedidosPage.PlantillaProductoRegistrado.cs ----
        public PedidosPage()
        {            

            // InitializeComponent creates the XAML controls that every method below writes into
            // (the list view, pickers, entries and label), so it has to run before the
            // subscription can fire and call Actualizar.
            InitializeComponent();

            // Each "ProductosPageMessage" sent by a ProductosPage through MessagingCenter reloads
            // the expedientes list. The subscription is registered with this page instance as the
            // subscriber.
            MessagingCenter.Subscribe<ProductosPage>(this, "ProductosPageMessage", (sender) =>
            {

                Actualizar();
            });
        }

        // Reloads the expedientes of the order held in App.getSi().idPedidoConsulta. Because it is
        // async void, callers cannot await it, and an exception from the query does not reach
        // them.
        private async void Actualizar()
        {
           
                var pedido = App.getSi().idPedidoConsulta.ToString();
                // The order id is turned into text and parsed back, for example 42 becomes "42"
                // and then 42 again. Convert.ToInt32 throws if that text is not numeric.
                int idPedido = Convert.ToInt32(pedido);

                // The query asks the service for rows of "expedientes" whose idPedido equals the
                // current order, with a limit of 10 rows.
                ParametrosConsulta parametrosConsulta = new ParametrosConsulta()
                {
                    tablaConsulta = "expedientes",
                    limitConsulta = "10",
                    campoConsulta = "idPedido",
                    valorConsulta = idPedido.ToString()
                };

                ServicioSOAPClient SvHelper = new ServicioSOAPClient(ServicioSOAPClient.EndpointConfiguration.ServicioSOAPPort);

                var resultConsultaPedidos = await SvHelper.GetRows3Async(parametrosConsulta);

                // Each returned row is wrapped in an Expediente. An empty result produces an empty
                // list, which clears the ListView.
                List<Expediente> pedidos = resultConsultaPedidos.GetRows3Result.Select(s => new Expediente(s)).ToList();

                expedientesListView.ItemsSource = pedidos;
           
        }


        #region Cargar Productos
        // Fills the product picker from a query on "productos" with a limit of 300 rows. Each row
        // becomes an ItemProducto that OnClickAgregarPedido later reads back as SelectedItem.
        public async void CargarProductos() 
        {

            ParametrosConsulta parametrosConsulta = new ParametrosConsulta()
            {
                tablaConsulta = "productos",
                limitConsulta = "300"
            };

            ServicioSOAPClient SvHelper = new ServicioSOAPClient(ServicioSOAPClient.EndpointConfiguration.ServicioSOAPPort);

            var result = await SvHelper.GetRows3Async(parametrosConsulta);

            List<Producto> productos = result.GetRows3Result.Select(s => new Producto(s)).ToList();

            List <ItemProducto> itemsProducto = new List<ItemProducto>();

            // i follows the picker order, so the third product gets index 2.
            int i = 0;
            foreach (var producto in productos)
            {
                // Convert.ToInt32 and Convert.ToDecimal throw on values that are not numbers, and
                // that aborts the whole load before the picker is set.
                ItemProducto itemProducto = new ItemProducto()
                {
                    index = i,
                    Id = Convert.ToInt32(producto.Id),
                    producto = producto.Nombre,
                    precio = Convert.ToDecimal(producto.Precio),
                    familia = producto.Nfamilia
                };
                itemsProducto.Add(itemProducto);
                i++;
            }

            PickerProducto.ItemsSource = itemsProducto;
        }
        #endregion

        #region Cargar empleados
        // Fills the employee picker with up to 100 "trabajadores" rows whose nombreTipo equals
        // "Operario". Each item keeps both Id and IdTrabajador, and only IdTrabajador is sent when
        // an expediente is created.
        public async void CargarEmpleados()
        {
            ParametrosConsulta parametrosConsulta = new ParametrosConsulta()
            {
                tablaConsulta = "trabajadores",
                limitConsulta = "100",
                campoConsulta = "nombreTipo",
                valorConsulta = "Operario"
            };
            ServicioSOAPClient SvHelper = new ServicioSOAPClient(ServicioSOAPClient.EndpointConfiguration.ServicioSOAPPort);

            var result = await SvHelper.GetRows3Async(parametrosConsulta);

            List<Empleado> expedientes = result.GetRows3Result.Select(s => new Empleado(s)).ToList();

            List<ItemEmpleado> itemsEmpleado = new List<ItemEmpleado>();
            int i = 0;
            foreach (var expediente in expedientes)
            {
                itemsEmpleado.Add(new ItemEmpleado
                {
                    index = i,
                    Id = Convert.ToInt32(expediente.Id),
                    IdTrabajador = Convert.ToInt32(expediente.IdTrabajador),
                    Nombre = expediente.Nombre,
                    Apellidos = expediente.Apellidos
                });
                i++;
            }

            PickerEmpleado.ItemsSource = itemsEmpleado;
        }
        #endregion

        #region agregar pedido
        // With no product chosen, SelectedItem as ItemProducto gives null, and that null is passed
        // to Funciones.validarPedidos together with the raw quantity text. When validation fails,
        // the handler returns and the label keeps its text.
        public void OnClickAgregarPedido(object sender, EventArgs e)
        {
            ItemProducto itemProducto = PickerProducto.SelectedItem as ItemProducto;
            string stringCantidad = entryCantidad.Text;

            var validacion = Funciones.validarPedidos(itemProducto, stringCantidad);

            if (!validacion)
                return;

            //Conociendo el codigo del producto y la cantidad empezamos el registro del producto en la BD.

            var iv = new EldarixVariables();
            // The product's Id is stored, as idProductos sends it.
            iv.int_productos_model.Add(itemProducto.Id);
            // The quantity text is parsed here. For "3" and a product named "Filtro", the label
            // then reads "Producto agregado: 3 Filtro."
            iv.int_cantidad = Convert.ToInt32(stringCantidad);

            productoRegistradoLabel.TextColor = Color.Gray;
            productoRegistradoLabel.Text = "Producto agregado: " + iv.int_cantidad.ToString() + " " + itemProducto.producto + ".";

        }
        #endregion

        #region agregar Expediente
        // Builds an ExpedienteCrear from the pickers and entries and sends it through
        // CrearExpedienteAsync. When the result is false, the handler shows an alert and stops.
        // Otherwise it reloads the pickers and the list and resets the label.
        public async void OnClickAgregarExpediente(object sender, EventArgs e)

        {
            ItemEmpleado itemEmpleado = PickerEmpleado.SelectedItem as ItemEmpleado;
            // Only the hour of the chosen time is kept, so 14:35 is sent as "14".
            var TimeHoraPedido = TimePickerHoraPedido.Time.Hours;

            var DateFechaPedido = DatePickerFechaPedido.Date;
            // The date is sent as text with a two-digit day, a two-digit month and a four-digit
            // year, separated by slashes.
            var formato1 = DateFechaPedido.ToString("dd/MM/yyyy");
            var FechaPedido = formato1;
            var HoraPedido = TimeHoraPedido.ToString();

            var Observaciones = entryObservaciones.Text;

            int numPrioridad = 0;

            // With nothing selected, SelectedIndex is -1, no case matches and the priority stays
            // 0. Index 1 gives 7.
            switch (PickerPrioridad.SelectedIndex)
            {
                case 0://critica
                    numPrioridad = 10;
                    break;
                case 1://alta
                    numPrioridad = 7;
                    break;
                case 2://media
                    numPrioridad = 5;
                    break;
                case 3://baja
                    numPrioridad = 3;
                    break;
            }

            var pedido = App.getSi().idPedidoConsulta.ToString();

            var iv = new EldarixVariables();

            // When no employee is selected, itemEmpleado?.IdTrabajador is null and Convert.ToInt32
            // of null gives 0. ampoExpediente receives the same order id as text.
            ExpedienteCrear expedienteCrear = new ExpedienteCrear()
            {
                clienteExpediente = new ClienteExpediente()
                {
                    idCliente = Convert.ToInt32(iv.int_idCliente),
                    idFrame = Convert.ToInt32(iv.idFrame),
                    numVehiculo = iv.numVehiculo
                },
                idPedido = App.getSi().idPedidoConsulta,
                fechaExpediente = FechaPedido,
                horaExpediente = HoraPedido,
                ampoExpediente = pedido,
                idTrabajador = Convert.ToInt32(itemEmpleado?.IdTrabajador),
                idProductos = iv.int_productos_model.ToArray(),
                cantidad = iv.int_cantidad,
                observaciones = Observaciones,
                prioridadExpediente = numPrioridad.ToString(),
                situacionExpediente = "Pdte. Diagnosticar"
            };

            ServicioSOAPClient sV = new ServicioSOAPClient(ServicioSOAPClient.EndpointConfiguration.ServicioSOAPPort);
            var resultado = await sV.CrearExpedienteAsync(expedienteCrear);

            // On failure the form keeps its values, so the user can press the button again.
            if (!resultado.CrearExpedienteResult)
            {
                await DisplayAlert("Atención", "Ha ocurrido un error y el expediente no se ha creado", "Ok");
                return;
            }


            // These loaders are async void and are not awaited. They run while the label below is
            // reset and may finish after this handler returns.
            CargarProductos();
            CargarEmpleados();

            Actualizar();

            productoRegistradoLabel.TextColor = Color.Gray;
            productoRegistradoLabel.Text = "Aún no ha registrado ningún producto en el pedido";
        }
        #endregion
