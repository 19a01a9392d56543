/*
 * Shows one client's visit history, newest first, for the logged-in user held in the shared static
 * LoginPage.usuario. The constructor fills the user header and calls refreshPage, which requests
 * the client's visits and blocks until the response arrives. OnAppearing then checks the stored
 * token: an expired one clears the user and returns to the login page, and a valid one is replaced
 * by its refreshed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Acr.UserDialogs;
using PrisaRelWAPPClientesVisitas;
using PrisaRel.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Visitas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientesVisitasConsultaPage : ContentPage
    {
		private int idcliente;
		List<WAPPClientesVisitasModel> datos = new List<WAPPClientesVisitasModel>();

		public class Items
		{
			public string nombre { get; set; }
			public string fecha { get; set; }
		}

		List<Items> visitas = new List<Items>();

		public ClientesVisitasConsultaPage(int _idcliente)
		{
			InitializeComponent();
			// Client whose visits refreshPage requests.
			idcliente = _idcliente;
			// Recupera los datos del usuario
			empleadoLabel.Text = LoginPage.usuario.Nombre;
			fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
			numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            refreshPage();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Comprueba token
			if (TokenHandler.tokenActivo(LoginPage.usuario.Token) == false)
			{
				// The session is dropped before the login page replaces the whole navigation
				// stack.
				LoginPage.usuario = null;
				App.Current.MainPage = new NavigationPage(new LoginPage());
			}
			else // Extiende el periodo de validez del token
			{
				LoginPage.usuario.Token = TokenHandler.refrescaToken(LoginPage.usuario.Token);
			}
		}

		private void refreshPage()
		{

			// The same list is reused on every refresh, so without clearing it the rows would
			// accumulate.
			visitas.Clear();
            System.Net.Http.HttpResponseMessage respuesta = PeticionClientesVisitas.getClienteVisitaTodas(idcliente, LoginPage.usuario.Token);
            if (respuesta.StatusCode == HttpStatusCode.OK)
            {
                var json = respuesta.Content.ReadAsStringAsync().Result;
                datos = WAPPClientesVisitasModel.FromJson(json).ToList();
                // Ascending sort then Reverse gives newest first; that is why datos[0] is the
                // latest visit.
                datos = datos.OrderBy(x => x.FechaVisita).Reverse().ToList();
                lblCliente.Text = datos[0].Nombre;
                foreach (var item in datos)
                {
                    visitas.Add(new Items
                    {
                        nombre = item.Empleado,
                        fecha = item.FechaVisita.ToString("dd/MM/yyyy HH:mm"),
                    });
                }
                visitas.OrderBy(x => x.fecha).Reverse();
            }
            // Resetting to null first makes the ListView rebind, since assigning the same list
            // instance again would not raise a property change.
            expedientesListView.ItemsSource = null;
            expedientesListView.ItemsSource = visitas;
       }
	}
}
