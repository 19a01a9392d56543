/*
 * Covers registering visits with the phone's position, listing one client's visits, grouping a
 * day's visits by employee, and the route maps for the seller and the supervisor. Expected values
 * are rebuilt from the server's data. The server keeps coordinates as strings with a decimal
 * comma, while the map shows them with a point, so PinesDeRuta and Grados turn each route client,
 * in route order, into the pin text the map prints. The test that removes a client puts it back in
 * a finally block, since the server is shared with later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    public class VisitasRutasTests : PruebaTelefono
    {
        public VisitasRutasTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>The pin the map must show for each client of a route, from the server's data.</summary>
        string[] PinesDeRuta(int idRuta) =>
            servidor.Datos.RutasClientes.Where(rc => rc.IdRuta == idRuta).OrderBy(rc => rc.Orden).Select(rc =>
            {
                var c = servidor.Datos.ClientePorId(rc.IdCliente);
                // For example, order 1 and a latitude "40,5" give "Pin: 1-" plus the name and "
                // (40.5, " before the longitude.
                return "Pin: " + rc.Orden + "-" + c.Nombre + " (" + Grados(c.Latitud) + ", " + Grados(c.Longitud) + ")";
            }).ToArray();

        /// <summary>A coordinate of the server's data (decimal comma, as the Spanish phone reads it) as the phone's map shows it ('.').</summary>
        static string Grados(string coordenada) => double.Parse(coordenada, new CultureInfo("es-ES")).ToString(CultureInfo.InvariantCulture);

        [Fact]
        public void RegistrarVisitaGuardaLaVisitaYLaLocalizacionDelCliente()
        {
            servidor.Datos.ClientePorId(4).Latitud = null; // a client whose position the server lacks: the visit offers to save it
            // A Spanish phone writes the coordinates with a decimal comma.
            Entrar("vendedor");
            // The gps step sets the phone's position before the visit.
            string pantalla = Hacer("gps 40.5 -3.6", "tap Visitas", "tap Registrar visita", "type remolqueSBar hotel", "row expedientesListView 1");
            Assert.Contains("¿Desea asignar la localización actual al cliente?", pantalla);
            Assert.DoesNotContain("Visita realizada", pantalla); // the visit is registered once the question is answered
            Assert.Contains("Localización actualizada", Hacer("answer Si"));
            Assert.Contains("Visita realizada correctamente.", Hacer("answer Ok"));

            var visita = servidor.Datos.Visitas.Last();
            // The position 40.5 -3.6 is stored with a decimal comma, as "40,5" and "-3,6", on both
            // the visit and the client.
            Assert.Equal((4, 101, "40,5", "-3,6", DateTime.Today), (visita.IdCliente, visita.IdEmpleado, visita.Latitud, visita.Longitud, visita.FechaVisita.LocalDateTime.Date));
            var cliente = servidor.Datos.ClientePorId(4);
            Assert.Equal(("40,5", "-3,6"), (cliente.Latitud, cliente.Longitud));
            // A client whose position is already known is not asked about it.
            Assert.DoesNotContain("¿Desea asignar", Hacer("answer OK", "tap Visitas", "tap Registrar visita", "type remolqueSBar pepe", "row expedientesListView 1"));
        }

        [Fact]
        public void SinUbicacionOParaUnClienteQueElServidorNoTieneNoSeRegistraLaVisita()
        {
            int visitas = servidor.Datos.Visitas.Count;
            servidor.Datos.ClientePorId(5).Latitud = null; // the visit offers to save his position
            Entrar("vendedor");
            // With no position at all, both the location offer and the visit report no access.
            Geolocation.Position = null;
            Hacer("tap Visitas", "tap Registrar visita", "type remolqueSBar norte", "row expedientesListView 1");
            Assert.Contains("No hay acceso a la ubicación del dispositivo.", Hacer("answer Si"));
            Assert.Contains("Localización NO actualizada", Hacer("answer Cerrar"));
            Assert.Contains("No hay acceso a la ubicación del dispositivo.", Hacer("answer Ok"));

            var cliente = servidor.Datos.ClientePorId(5);
            Hacer("answer Cerrar", "gps 40.5 -3.6", "type remolqueSBar norte");
            // The client is removed from the server so the visit for it fails.
            servidor.Datos.Clientes.Remove(cliente);
            try
            {
                Assert.Contains("Localización NO actualizada", Hacer("row expedientesListView 1", "answer Si"));
                Assert.Contains("No se ha registrado la visita", Hacer("answer Ok"));
            }
            finally
            {
                servidor.Datos.Clientes.Add(cliente);
            }
            // Neither attempt added a visit.
            Assert.Equal(visitas, servidor.Datos.Visitas.Count);
        }

        [Fact]
        public void LasVisitasDeUnClienteSalenDeLaMasNuevaALaMasAntigua()
        {
            Entrar("vendedor");
            string pantalla = Hacer("tap Visitas", "tap Consultar visitas clientes", "type remolqueSBar pepe", "row expedientesListView 1");

            Assert.Contains("Label lblCliente: Bar Pepe", pantalla);
            // Expected rows come newest first, numbered from 1, with the employee's name and local
            // time. Each is indented two spaces, and carriage returns are stripped before
            // matching.
            var filas = servidor.Datos.Visitas.Where(v => v.IdCliente == 1).OrderByDescending(v => v.FechaVisita)
                .Select((v, i) => (i + 1) + ". " + servidor.Datos.UsuarioPorTrabajador(v.IdEmpleado).Nombre + " | " + v.FechaVisita.LocalDateTime.ToString("dd/MM/yyyy HH:mm")).ToList();
            Assert.Contains(string.Join("\n", filas.Select(f => "  " + f)), pantalla.Replace("\r", ""));

            // A client never visited: the server answers 404 and the list stays empty, with no alert.
            pantalla = Hacer("back", "type remolqueSBar norte", "row expedientesListView 1");
            Assert.Contains("ListView expedientesListView: 0 rows", pantalla);
            Assert.DoesNotContain("ALERT", pantalla);
        }

        [Fact]
        public void LasVisitasDeUnDiaSeAgrupanPorEmpleado()
        {
            Entrar("vendedor");
            // The day's visits are searched by date, and the carousel holds one item per employee
            // with visits.
            string pantalla = Hacer("tap Visitas", "tap Consultar visitas empleado", "date EntryFecha 01/12/2026", "tap Lupa.png");

            Assert.Contains("CarouselView carouselConductores: 2 items", pantalla);
            Assert.Contains("1. Juan (current)", pantalla);
            // The first employee has two visits that day; choosing the second shows one.
            Assert.Contains("1. Bar Pepe | 01-12-2026", pantalla);
            Assert.Contains("2. Cafeteria Luna | 01-12-2026", pantalla);
            pantalla = Hacer("row carouselConductores 2");
            Assert.Contains("2. Maria (current)", pantalla);
            Assert.Contains("ListView expedientesListView: 1 row", pantalla);
        }

        [Fact]
        public void MisRutasMuestranUnPinPorClienteYSusBotonesVisitanYGuian()
        {
            Entrar("vendedor");
            string pantalla = Hacer("gps 40.45 -3.69", "tap Rutas", "tap Mis rutas");
            Assert.Contains("1. Ruta Centro-Sur", pantalla);
            Assert.Contains("2. Ruta Norte-Este", pantalla);

            pantalla = Hacer("row MyListView 1");
            var pines = PinesDeRuta(1);
            // The map lists its pin count and then every pin of route 1 in order.
            Assert.Contains("Map: " + pines.Length + " pins\n  " + string.Join("\n  ", pines), pantalla.Replace("\r", ""));
            // P: yellow for a client with orders not served
            Assert.Equal(new[] { Xamarin.Forms.Color.Yellow, Xamarin.Forms.Color.White, Xamarin.Forms.Color.Yellow }, telefono.Elementos().Select(n => n.Elemento).OfType<Xamarin.Forms.Button>().Where(b => b.Text == "P   ").Select(b => b.BackgroundColor));

            // V registers a visit to the route's first client at the phone's position, stored with
            // decimal commas.
            Assert.Contains("Visita realizada correctamente.", Hacer("tap V"));
            var visita = servidor.Datos.Visitas.Last();
            Assert.Equal((1, 101, "40,45", "-3,69"), (visita.IdCliente, visita.IdEmpleado, visita.Latitud, visita.Longitud));

            var bar = servidor.Datos.ClientePorId(1);
            // POI.png opens an external map at the client's coordinates written with a point.
            Assert.Contains("MAP: " + Grados(bar.Latitud) + "," + Grados(bar.Longitud) + " Cliente", Hacer("answer OK", "tap POI.png"));
            // toggle takes the map off the screen.
            Assert.DoesNotContain("Map:", Hacer("toggle"));
        }

        [Fact]
        public void SupervisarAbreLaRutaSupervisadaYSusAlbaranesPendientes()
        {
            Entrar("jefe");
            string pantalla = Hacer("gps 40.45 -3.69", "tap Rutas", "tap Supervisar");
            // The supervisor sees two routes, and the second one is route 3.
            Assert.Contains("ListView MyListView: 2 rows\n  1. Ruta Centro-Sur\n  2. Ruta Sur", pantalla.Replace("\r", ""));

            pantalla = Hacer("row MyListView 2");
            Assert.Contains(string.Join("\n  ", PinesDeRuta(3)), pantalla.Replace("\r", ""));

            // Its first client, Ultramarinos Rosa, has a delivery note not collected.
            Assert.Contains("(PendientesPage)", Hacer("tap A"));
        }
    }
}
