// Kept out of the build (see README, "Left out of the build"). From ResumenTotalConsultaPage.Vista.cs: another app's
// session/employee summary, which needs types that exist nowhere in this tree, and a BtnFinger_Clicked that repeats
// the page's own (built in ResumenTotalConsultaPage.Busqueda.cs).

// ---- from ResumenTotalConsultaPage.Vista.cs ----

        private async Task<Sesion> CargarSesion(DateTime Fecha)
        {
            // Awaits Sesion.GetResumenFecha for the given day; CargarDiaSel passes the date picked
            // in EntryFecha.
            return await Sesion.GetResumenFecha(Fecha);
        }

        // Looks the employee up by vehicle number. When none is found the alert is shown and null
        // is still returned, so ObtenerEmpleado takes its reset branch.
        private async Task<Empleado> SearchEmployee(string NumVehi)
        {
            Empleado emp = await Configuraciones.getEmpleado(NumVehi);
            if (emp == null)
            {
                await DisplayAlert("Alert", "No se ha encontrado un empleado asignado a ese número de vehiculo.", "OK");
            }
            return emp;
        }

        // Hands the tapped row's Grid to ObtenerEmpleado without awaiting it, so the handler
        // returns at that method's first await.
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ObtenerEmpleado((Grid)sender);
        }

        // Places a view from stack in one of two grids by key: "FechaConsulta" goes to
        // EntryConsulta and "Matricula" to GridMat, at the given column and row. With any other
        // key the switch adds it to neither grid.
        public void Insertar(View item, string Grid, int Columna, int Fila)
        {
            if (stack.Children.Contains(item) != null)
            {
                stack.Children.Remove(item);
            }
            switch (Grid)
            {
                case "FechaConsulta":
                    EntryConsulta.Children.Add(item, Columna, Fila);
                    break;
                case "Matricula":
                    GridMat.Children.Add(item, Columna, Fila);
                    break;
                default:
                    break;
            }
        }

        // Loads a summary only when an employee is selected and the picked date compares below
        // DateTime.Now. Because Now carries the time, today passes: today at 00:00 against today
        // at 10:30 gives -1. A later day gives 1 and opens the popup instead.
        public async void CargarDiaSel()
        {
            Empleado MdlEmpSelected = new Empleado();
            if (EmpleadoSelected != null)
            {
                //validamos que las fechas a mostrar no sean mayores a la fecha actual
                DateTime fechaactual = DateTime.Now;
                int comprarfechas = DateTime.Compare(EntryFecha.Date, fechaactual);
                if (comprarfechas < 0)
                {
                    // HideLoading below is reached only if nothing before it throws.
                    UserDialogs.Instance.ShowLoading("Cargando Resumen...");
                MdlEmpSelected = EmpleadoSelected;
                Sesion SesionClient = null;
                    SesionClient = await CargarSesion(EntryFecha.Date);

                    //generamos los labels dinamicos con el resumen de las ordenes / visitas / albaranes y demás del dia seleccionado.
                    lblTotalGasto.Text = string.Format("{0:.####}€", SesionClient.TotalGastos);
                    // ".####" prints up to four decimals with no integer digit forced: 12.34567
                    // becomes "12.3457€" and 0.5 becomes ".5€".
                    lblTotalCobrado.Text = string.Format("{0:.####}€", SesionClient.TotalCobrado);
                    lblTotalPendiente.Text = string.Format("{0:.####}€", SesionClient.TotalPendiente);
                    lblTotalVales.Text = string.Format("{0:.####}€", SesionClient.TotalVales);
                    lblTotalPendientesCobrados.Text = string.Format("{0:.####}€", SesionClient.TotalAlPendCobrados);
                    lblTotalCobradoDevolucion.Text = string.Format("{0:.####}€", SesionClient.TotalDevolucionesDev);
                    lblTotalPendienteDevolucion.Text = string.Format("{0:.####}€", SesionClient.TotalDevolucionesDevPdte);
                    lblTotalValesDevolucion.Text = string.Format("{0:.####}€", SesionClient.TotalDevolucionesValesDev);
                    lblTotalPendientesCobradosDevolucion.Text = string.Format("{0:.####}€", SesionClient.TotalDevColDev);
                    // Commission is TotalAlPendCobrados times PorcentajeComision/100, rounded to
                    // two decimals.
                    lblTotalComisiones.Text = string.Format("{0:.####}€", Math.Round((SesionClient.TotalAlPendCobrados * (MdlEmpSelected.PorcentajeComision / 100)), 2));
                    // With TotalGastos 100, TotalCobrado 60, TotalVales 10, TotalPendiente 30 and
                    // the rest 0: 100 - 60 - 10 + 30 = 60, shown as "60€".
                    lblTotal.Text = string.Format("{0:.####}€", (Math.Round((SesionClient.TotalGastos - SesionClient.TotalCobrado - SesionClient.TotalVales + SesionClient.TotalPendiente + SesionClient.TotalAlPendCobrados + SesionClient.TotalDevolucionesDev - SesionClient.TotalDevolucionesValesDev + SesionClient.TotalDevolucionesDevPdte + SesionClient.TotalDevColDev), 2)));
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    // For a later date the labels keep whatever they showed before.
                    await Navigation.ShowPopupAsync(new AlertPopUpPage("Migas de pan", "No puede seleccionar fechas mayores a la actual."));
                }
            }
        }

        // A non-null result from ValidarCamposList means no usable row, so only the warning is
        // shown. Otherwise the employee is looked up by VLNum.Text.
        public async Task ObtenerEmpleado(Grid GrEmp)
        {
            if (ValidarCamposList(GrEmp) != null)
                await DisplayAlert("Warning", "Seleccione un registro de la lista.", "OK");
            else
            {
                // While the lookup is awaited, EmpleadoSelected stays null, so a CargarDiaSel
                // started meanwhile loads nothing.
                EmpleadoSelected = null;
                EmpleadoSelected = await SearchEmployee(VLNum.Text);
                if (EmpleadoSelected != null)
                {
                    // A found employee turns the vehicle number yellow; CargarDiaSel is async void
                    // and runs without being awaited.
                    empleadoLabel.Text = EmpleadoSelected.Nombre;
                    numVehiculoLabel.Text = EmpleadoSelected.NumVehi;
                    numVehiculoLabel.TextColor = Color.Yellow;
                    //llamamos a la funcion que se encarga de cargar el resumen de ese empleado
                    CargarDiaSel();
                }
                else
                {
                    // With no employee the header goes back to its placeholder text in white, and
                    // every total reads "0€".
                    empleadoLabel.Text = "Empleado";
                    numVehiculoLabel.Text = "vehículo";
                    numVehiculoLabel.TextColor = Color.White;
                    lblTotalGasto.Text = "0€";
                    lblTotalCobrado.Text = "0€";
                    lblTotalPendiente.Text = "0€";
                    lblTotalVales.Text = "0€";
                    lblTotalPendientesCobrados.Text = "0€";
                    lblTotalCobradoDevolucion.Text = "0€";
                    lblTotalPendienteDevolucion.Text = "0€";
                    lblTotalValesDevolucion.Text = "0€";
                    lblTotalPendientesCobradosDevolucion.Text = "0€";
                    lblTotalComisiones.Text = "0€";
                    lblTotal.Text = "0€";
                }
            }
        }

        // Opens the EsperandoFirma popup; the returned task is not awaited.
        private void BtnFinger_Clicked(object sender, EventArgs e)
        {
            //llamamos al popup que se encarga de mostrar la
            Navigation.ShowPopupAsync(new EsperandoFirma());
        }
