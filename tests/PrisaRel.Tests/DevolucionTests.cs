using System.Linq;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    /// <summary>A client's return: from the return action (IdAccion 6) or reopened from the pending notes.</summary>
    public class DevolucionTests : PruebaTelefono
    {
        public DevolucionTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>Logs in as vendedor and opens the return page of the client found by the text (van Furgoneta 1, IdAlmacen 2).</summary>
        string AbrirDevolucion(string busqueda)
        {
            Entrar("vendedor");
            return Hacer("tap Acciones", "row expedientesListView Devolucion", "type remolqueSBar " + busqueda, "row expedientesListView 1", "gps 40.4168 -3.7038");
        }

        [Fact]
        public void DevolucionDeUnProductoDesdeLasAcciones()
        {
            int antes = servidor.Datos.Existencias(2, 1);
            Assert.Contains("(DevolucionPage)", AbrirDevolucion("pepe"));
            string pantalla = Hacer("type entryCantidad 3", "row productosListView Hielo cubito");

            Assert.Contains("1. Hielo cubito 2kg | 1,5 | 3 | 4,5", pantalla);
            Assert.Contains("lblTotal: 4,50€", pantalla);
            var fila = servidor.Datos.Stocks.Last();
            Assert.Contains("ticketLabel: " + fila.Ticket, pantalla);
            Assert.Equal((6, 2, 1, (int?)2, (int?)null), (fila.IdAccion, fila.IdFlujo, fila.IdCliente.Value, fila.IdAlmacen, fila.IdAlmacenOrigen));
            Assert.Equal(antes + 3, servidor.Datos.Existencias(2, 1));

            SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();
            Hacer("tap btnFinger");
            Assert.Contains("ALBARAN DE DEVOLUCION\nAlbaran: " + fila.Ticket, telefono.Impreso("Impresora-BT"));
        }

        [Fact]
        public void UnaDevolucionNoPideStockNiCreditoPeroSiUnaCantidad()
        {
            // Furgoneta 1 has no glasses; Ultramarinos Rosa owes 39.50 of her 50 of credit and pays later (PENDIENTE).
            AbrirDevolucion("pepe");
            Assert.Contains("Introduzca una cantidad válida", Hacer("type entryCantidad 0", "row productosListView Vasos"));
            Assert.Contains("Vasos de plastico 50u | 2,42 | 1 | 2,42", Hacer("answer Ok", "type entryCantidad 1", "row productosListView Vasos"));
            Assert.Equal(1, servidor.Datos.Existencias(2, 6));

            // The back key stays on the return page; the navigation bar's arrow leaves it.
            Assert.Contains("(DevolucionPage)", Hacer("back"));
            Hacer("up", "type remolqueSBar rosa", "row expedientesListView 1", "type entryCantidad 10");
            Assert.Contains("Hielo cubito 2kg | 1,67 | 10 | 16,7", Hacer("row productosListView Hielo"));

            // Cafeteria Luna's notes carry no prices: the panel without them.
            Hacer("up", "type remolqueSBar luna", "row expedientesListView 1", "type entryCantidadSinPrecio 2");
            Assert.Contains("1. Agua mineral 1.5L | 2", Hacer("row productosListViewSinPrecio Agua"));

            // Rosa's return lowers what she owes: a 16,70 sale now fits in her credit.
            Hacer("up", "up", "up", "tap Registrar venta", "type remolqueSBar rosa", "row expedientesListView 1", "type entryCantidad 10");
            Assert.Contains("1. Hielo cubito 2kg | 1,67 | 10 | 16,7", Hacer("row productosListView Hielo"));
        }

        [Fact]
        public void UnaDevolucionPendienteSeAbreConSuAccionYBorrarSuLineaBorraElTicket()
        {
            // T000119 returned 2 units of ice into Furgoneta 2 (IdAlmacen 3).
            int antes = servidor.Datos.Existencias(3, 1);
            Entrar("vendedor");
            string pantalla = Hacer("tap Pendientes", "tap Albaranes pendientes cliente", "row expedientesListView Bar Pepe", "row carouselConductores 2", "tap Ver");
            Assert.Contains("accionLabel: Devolucion", pantalla);
            Assert.Contains("1. Hielo cubito 2kg | 1,5 | 2 | 3", pantalla);

            pantalla = Hacer("row ventasListView 1", "answer Si", "answer Ok");
            Assert.Contains("ventasListView: 0 rows", pantalla);
            Assert.DoesNotContain("ticketLabel", pantalla);
            Assert.Empty(servidor.Datos.LineasDeTicket("T000119", 1));
            Assert.Equal(antes - 2, servidor.Datos.Existencias(3, 1));
        }
    }
}
