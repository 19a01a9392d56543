/*
 * Shows the logged-in employee's pending invoices and lets the user mark a tapped one as
 * collected, with an optional printed receipt. The constructor fills the header labels from the
 * shared LoginPage.usuario session and loads the list once. refreshPage fetches invoices from the
 * API, sorts them newest first and maps them into display rows. Tapping a row asks for
 * confirmation and registers the collection with the server; on success it offers printing and
 * then reloads the list. OnAppearing checks the session token each time the page is shown, either
 * returning to login or storing a refreshed token.
 */
using Acr.UserDialogs;
using PrisaRel.Api;
using PrisaRel.Clases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Facturas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacturasPendientesPage : ContentPage
    {
        int idcliente;
        public FacturasPendientesPage()
        {
            InitializeComponent();
            this.empleadoLabel.Text = LoginPage.usuario.Nombre;
            this.fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            this.numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            refreshPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If the token has expired, the session is cleared and MainPage is replaced, which
            // drops the whole navigation stack so the user must log in again.
            if (!TokenHandler.tokenActivo(LoginPage.usuario.Token))
            {
                LoginPage.usuario = null;
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // The refreshed token is written back into the shared session so later requests
                // from this page use it.
                LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
            }

        }

        private List<PrisaRelWAPPFacturasPendientes.WAPPFacturasPendientes> datos = new List<PrisaRelWAPPFacturasPendientes.WAPPFacturasPendientes>();
        private List<Items> facturas = new List<Items>();

        /// <summary>
        /// Display row bound to the list view; fecha and importeTotal are preformatted strings, and
        /// id identifies the invoice when registering its collection.
        /// </summary>
        public class Items
        {
            public int id { get; set; }
            public string nombre { get; set; }
            public string fecha { get; set; }
            public string numFactura { get; set; }
            public string importeTotal { get; set; }
        }

        private void refreshPage()
        {
            // Clearing first keeps repeated reloads from duplicating rows; on a non-OK response
            // the list is left empty.
            facturas.Clear();
            var respuesta = PeticionFacturasCobradas.getFacturasEmpleados(LoginPage.usuario.IdTrabajador, LoginPage.usuario.Token);
            if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var responseString = respuesta.Content.ReadAsStringAsync().Result;
                datos = PrisaRelWAPPFacturasPendientes.WAPPFacturasPendientes.FromJson(responseString).ToList();
                // OrderBy followed by Reverse gives descending date order, so invoices dated 01/03
                // and 15/03 show as 15/03 then 01/03.
                datos = datos.OrderBy(x => x.FechaFactura).Reverse().ToList();
                foreach (var m in datos)
                {
                    // The amount is TotalLinea's default string form with a euro sign appended;
                    // the date string is later parsed back for printing.
                    facturas.Add(new Items { id = m.Id, nombre = m.Nombre, fecha = m.FechaFactura.ToString("dd/MM/yyyy"), importeTotal = m.TotalLinea + "€", numFactura = m.NumFactura });
                };
            }
            // Resetting ItemsSource to null before assigning the same list instance makes the
            // ListView rebind, since List<T> raises no change notifications.
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = facturas;
        }

        private async void ExpedientesListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var opcion = await DisplayAlert("Información", "¿Desea marcar la factura como cobrada?", "Si", "No");
            // Answering No leaves the invoice untouched.
            if (opcion)
            {
                var facturaSeleccionada = e.Item as Items;
                expedientesListView.SelectedItem = -1;

                try
                {
                    // Sends the worker id, invoice id and the session's work date, not the current
                    // date.
                    var respuesta = PeticionFacturasCobradas.registrarFacturaCbrada(LoginPage.usuario.IdTrabajador, facturaSeleccionada.id, LoginPage.usuario.FechaTrabajo, LoginPage.usuario.Token);
                    if (respuesta.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        await DisplayAlert("Error", "Sesión caduacada. Vuelva a iniciar sesión", "Ok");
                        LoginPage.usuario = null;
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    if (respuesta.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        await DisplayAlert("Error", "No se ha cobrado la factura", "Ok");
                        return;
                    }
                    else if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
                    {

                        await DisplayAlert("Informacion", "Factura cobrada correctamente.", "OK");

                        // The receipt is offered only after the server confirms the collection.
                        var sRespuesta = await DisplayAlert("Informacion", "¿Desea imprimir el justificante?", "Si", "No");

                        if (sRespuesta)
                        {
                            try
                            {
                                var impresion = new IImpresion();
                                // The dd/MM/yyyy text is parsed back with Convert.ToDateTime under
                                // the current culture; print errors are caught here so the
                                // collection still counts as done.
                                var status = impresion.imprimirFactura(Convert.ToDateTime(facturaSeleccionada.fecha), facturaSeleccionada.nombre, facturaSeleccionada.numFactura, LoginPage.usuario.Nombre, facturaSeleccionada.importeTotal, LoginPage.usuario.FechaTrabajo).Result;
                            }
                            catch (Exception exImpresion)
                            {
                                await DisplayAlert("Error", "Factura cobrada, pero no se ha podido imprimir el justificante: " + exImpresion.Message, "Ok");
                            }
                        }

                        // Reloads from the server so the list reflects the state after the
                        // collection.
                        refreshPage();

                        return;
                    }
                    else
                    {
                        await DisplayAlert("Error", "No se ha cobrado la factura", "Ok");
                    }
                }
                catch (Exception exception)
                {
                    // Any exception from the request or its response handling is reported as a
                    // failed collection.
                    await DisplayAlert("Error", "No se ha cobrado la factura", "Ok");
                    return;
                }
            }
        }
    }
}
