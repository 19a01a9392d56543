/*
 * Drives the seller's phone through one client's pending delivery notes: listing clients with
 * pending notes, collecting a sale and a return, printing them, and refusing to print or collect a
 * note at the wrong moment. Collecting moves a note's lines from state 3 to state 1. The
 * constructor puts the three seeded notes back in state 3, so every test starts with pending notes
 * whatever an earlier test did on the shared server. AbrirPendientes is the common way into a
 * client's page, and the tests then compare its screen with the server's lines and the printer's
 * output.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    public class PendientesTests : PruebaTelefono
    {
        public PendientesTests(ServidorPrueba servidor) : base(servidor)
        {
            // the seeded notes are pending again for every test (the class shares one server)
            foreach (var s in servidor.Datos.Stocks.Where(s => new[] { "T000118", "T000119", "T000120" }.Contains(s.Ticket)))
                s.IdEstadoAlbaran = 3;
        }

        /// <summary>
        /// Logs in and opens the pending-by-client list. It checks that list's counts (two notes
        /// for one client, one for the other) before choosing the client's row, and returns that
        /// row's screen.
        /// </summary>
        string AbrirPendientes(string cliente)
        {
            Entrar("vendedor");
            string pantalla = Hacer("tap Pendientes", "tap Albaranes pendientes cliente");
            Assert.Contains("Bar Pepe | 2", pantalla);
            Assert.Contains("Ultramarinos Rosa | 1", pantalla);
            return Hacer("row expedientesListView " + cliente);
        }

        [Fact]
        public void CobrarLaVentaYLaDevolucionDeUnClienteLasImprime()
        {
            string pantalla = AbrirPendientes("Bar Pepe");
            // The printer name is stored before collecting so the print answer below has a target,
            // and telefono.Impreso reads the output under the same name.
            SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();
            // 18,96 is 10 × 1,50 plus 6 × 0,66 (15,00 + 3,96), the two lines later checked on the
            // printout.
            Assert.Contains("Label lblTotalPendiente: 18,96€", pantalla);
            Assert.Contains("Label lblTotalPendienteDevolucion: 3,00€", pantalla);
            Assert.Contains("1. VENTA | Bar Pepe | ", pantalla);
            Assert.Contains("TICKET | T000118 | No cobrado", pantalla);

            Assert.Contains("¿Desea imprimir el albarán?", Hacer("tap Cobrar"));
            pantalla = Hacer("answer Si", "answer No");
            Assert.Contains("T000118 | Cobrado", pantalla);
            Assert.Contains("Label lblTotalCobrado: 18,96€", pantalla);
            Assert.Contains("Label lblTotalCobrado: 18,96€", Hacer("tap I", "answer No"));
            // Every line of the note is now in state 1, collected by employee 101 today.
            Assert.All(servidor.Datos.LineasDeTicket("T000118", 1), s =>
                Assert.Equal((1, 101, DateTime.Today), (s.IdEstadoAlbaran, s.IdEmpleadoCobro.Value, s.FechaCobro.Value.Date)));
            string impreso = telefono.Impreso("Impresora-BT");
            foreach (var parte in new[] { "ALBARAN DE VENTA\nAlbaran: T000118\n", "Cliente: Bar Pepe\n", "Hielo cubito 2kg\n  10 x 1,50", "Agua mineral 1.5L\n  6 x 0,66", "18,96\nCOBRADO\n" })
                Assert.Contains(parte, impreso);

            telefono.BorrarImpreso();
            // The second carousel item is the return note; collecting it puts its 3,00 into the
            // returned total and prints a return note.
            pantalla = Hacer("row carouselConductores 2", "tap Cobrar", "answer Si", "answer No");
            Assert.Contains("T000119 | Cobrado", pantalla);
            Assert.Contains("Label lblTotalDevuelto: 3,00€", pantalla);
            Assert.Equal(1, servidor.Datos.LineasDeTicket("T000119", 1).Single().IdEstadoAlbaran);
            Assert.Contains("ALBARAN DE DEVOLUCION\nAlbaran: T000119\n", telefono.Impreso("Impresora-BT"));
        }

        [Fact]
        public void SoloSeImprimeYSeCobraUnaVezUnAlbaranSinCobrar()
        {
            AbrirPendientes("Ultramarinos Rosa");
            // A note still pending cannot be printed.
            Assert.Contains("El albarán no está cobrado.", Hacer("tap I"));

            // collected by someone else since the page opened
            servidor.Datos.LineasDeTicket("T000120", 3).ForEach(s => s.IdEstadoAlbaran = 1);
            Assert.Contains("No se ha podido cobrar el albarán.", Hacer("answer Ok", "tap Cobrar"));
            // Set back to 3 so the next attempt to collect can go through.
            servidor.Datos.LineasDeTicket("T000120", 3).ForEach(s => s.IdEstadoAlbaran = 3);

            // With no printer stored, the print answer ends in a prompt to set one up, and
            // accepting opens a Bluetooth page. After going back, Cobrar reports the note as
            // collected, and nothing reaches any printer.
            Assert.Contains("No hay impresoras definidas", Hacer("answer Ok", "tap Cobrar", "answer Si"));
            Assert.Contains("(Bluetooth)", Hacer("answer Si"));
            Assert.Contains("El albarán ha sido cobrado.", Hacer("back", "tap Cobrar"));
            Assert.Equal("(nothing printed)", telefono.Impreso());
        }
    }
}
