/*
 * Tests collecting pending invoices on the phone against the shared test server. After logging in
 * and opening the pending list, one test marks a row as collected and checks both the server's
 * record and the printed receipt. The other makes the server refuse a second collection. Both
 * tests read and change the server's in-memory data directly, which is why the constructor resets
 * the invoices before each test.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    public class FacturasTests : PruebaTelefono
    {
        public FacturasTests(ServidorPrueba servidor) : base(servidor)
        {
            // the seeded invoices are pending again for every test (the class shares one server)
            servidor.Datos.FacturasPendientes.ForEach(f => f.FechaCobro = null);
        }

        /// <summary>
        /// Entrar sets the company code and logs in. The two taps then go through the daily summary
        /// to the pending invoice list, and the returned text is the screen after the last tap.
        /// </summary>
        string AbrirFacturas()
        {
            Entrar("vendedor");
            return Hacer("tap Resumen diario", "tap Facturas pendientes");
        }

        [Fact]
        public void CobrarUnaFacturaImprimeElJustificanteYLaQuitaDeLaLista()
        {
            string pantalla = AbrirFacturas();
            // The printer name is stored after the list is open but before the collection. The
            // print step then finds a selected printer with the same name that telefono.Impreso
            // reads back.
            SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();
            Assert.Contains("1. Bar Pepe | 03/12/2026 | F2026-0047 | 86,25€", pantalla);
            Assert.Contains("2. Hotel Sol | 20/11/2026 | F2026-0041 | 152,40€", pantalla);
            Assert.DoesNotContain("F2026-0044", pantalla);

            Assert.Contains("¿Desea marcar la factura como cobrada?", Hacer("row expedientesListView 1"));
            Assert.Contains("Factura cobrada correctamente.", Hacer("answer Si"));
            Assert.Contains("¿Desea imprimir el justificante?", Hacer("answer OK"));
            pantalla = Hacer("answer Si");
            Assert.Contains("ListView expedientesListView: 1 row", pantalla);
            var factura = servidor.Datos.FacturasPendientes.Single(f => f.NumFactura == "F2026-0047");
            // Collecting stores today's date and the logged-in employee's id, which the assertions
            // expect to be 101 for the vendedor account.
            Assert.Equal((DateTime.Today, 101), (factura.FechaCobro.Value, factura.IdEmpleadoCobro.Value));
            string impreso = telefono.Impreso("Impresora-BT");
            foreach (var parte in new[] { "JUSTIFICANTE DE COBRO\nFactura: F2026-0047\n", "Cliente: Bar Pepe\n", "TOTAL COBRADO", "86,25", "Empleado: Juan\n" })
                Assert.Contains(parte, impreso);
        }

        [Fact]
        public void UnaFacturaYaCobradaNoSeCobraOtraVez()
        {
            AbrirFacturas();
            // The invoice is marked as collected on the server after the phone loaded the list.
            // The phone still shows it, so the refusal comes from the server, and afterwards the
            // list still has both rows.
            servidor.Datos.FacturasPendientes.Single(f => f.NumFactura == "F2026-0047").FechaCobro = DateTime.Today;

            Assert.Contains("No se ha cobrado la factura", Hacer("row expedientesListView 1", "answer Si"));
            Assert.Contains("ListView expedientesListView: 2 rows", Hacer("answer Ok"));
        }
    }
}
