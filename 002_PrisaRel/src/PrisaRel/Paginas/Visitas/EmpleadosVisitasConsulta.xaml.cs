/*
 * Shows, for a chosen date, the visits made by each employee, grouped into one carousel entry per
 * employee. The header labels are filled from the logged-in user when the page is built. Each time
 * the page appears, the token is checked and either refreshed or the user is sent back to login.
 * Pressing the button with a new date fetches the visits, groups them by employee name and binds
 * the groups to the carousel.
 */
using PrisaRel.Api;
using PrisaRelWAPPClientesVisitas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Visitas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpleadosVisitasConsulta : ContentPage
    {
        public class ItemEmpleado
        {
            public string Empleado { get; set; }

            public List<ItemVisitas> visitas { get; set; }
        }
        public class ItemVisitas
        {
            public string Cliente { get; set; }
            public string Fecha { get; set; }
        }


        private List<ItemEmpleado> empleados;
        private List<PrisaRelWAPPClientesVisitas.WAPPClientesVisitasModel> datos = new List<WAPPClientesVisitasModel>();
        private DateTime fechaBusqueda;

        public EmpleadosVisitasConsulta()
        {
            InitializeComponent();
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An expired token clears the shared user and replaces the whole navigation stack with
            // a new login page; otherwise the stored token is replaced by the refreshed one.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                App.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }
        }

        private void refreshPage()
        {
            // The list is rebuilt on every call, so a non-OK response leaves the carousel empty
            // instead of showing the previous date's visits.
            empleados = new List<ItemEmpleado>();


            HttpResponseMessage r = PeticionClientesVisitas.getEmpleadoVisita(fechaBusqueda,LoginPage.usuario.Token);

            if (r.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string res = r.Content.ReadAsStringAsync().Result;
                datos = WAPPClientesVisitasModel.FromJson(res).ToList();

                foreach (var dato in datos)
                {
                    // Groups by exact name in first-seen order: rows A, B, A give two groups, with
                    // A holding two visits in row order.
                    var empleado = empleados.FirstOrDefault(e => e.Empleado == dato.Empleado);
                    if (empleado == null)
                    {
                        empleado = new ItemEmpleado();
                        empleado.Empleado = dato.Empleado;
                        empleado.visitas = new List<ItemVisitas>();
                        empleados.Add(empleado);
                    }
                    empleado.visitas.Add(new ItemVisitas() { Cliente = dato.Nombre, Fecha = dato.FechaVisita.ToString("dd-MM-yyyy HH:mm") });
                }
            }
            // Resetting to null before assigning forces the carousel to rebind to the new list.
            carouselConductores.ItemsSource = null;
            carouselConductores.ItemsSource = empleados;
        }

        private void BtnFinger_Clicked(object sender, EventArgs e)
        {
            // fechaBusqueda starts at the DateTime default, so the first press always loads;
            // pressing again with the same date does nothing.
            if (EntryFecha.Date != fechaBusqueda)
            {
                fechaBusqueda = EntryFecha.Date;
                refreshPage();
            }
        }
    }
}
