/*
 * Exercises the page of predefined orders grouped by weekday, shown per client or summed per
 * product, and its printing. The constructor adds a Monday order of 4 units of product 1 for
 * client 2 unless that client already has one, so every test sees two clients on Monday without
 * duplicates on the shared server. EntrarEnPredefinidos logs in, stores the printer name unless
 * given null, and opens the page. The tests then pick a view and a day and check the screen and
 * the printed text.
 */
using System.Linq;
using Server;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    public class PredefinidosTests : PruebaTelefono
    {
        public PredefinidosTests(ServidorPrueba servidor) : base(servidor)
        {
            // a second client on Monday: the seed has one client per type
            if (!servidor.Datos.PedidosPredefinidos.Any(p => p.IdCliente == 2))
                servidor.Datos.PedidosPredefinidos.Add(new PedidoPredefinido { Id = 90, IdCliente = 2, Descripcion = "Lunes", Lineas = { new LineaPredefinida { IdProducto = 1, Cantidad = 4 } } });
        }

        void EntrarEnPredefinidos(string impresora = "Impresora-BT")
        {
            Entrar("vendedor");
            if (impresora != null) SecureStorage.SetAsync("Impresora", impresora).Wait();
            Hacer("tap Organizar predefinidos");
        }

        [Fact]
        public void LosPredefinidosDeClientesSeImprimenPorClienteOTodosLosDelTipo()
        {
            EntrarEnPredefinidos();
            string pantalla = Hacer("tap Info. Pred. Clientes", "tap Lunes");

            Assert.Contains("Label: Bar Pepe\n", pantalla);
            Assert.Contains("Label: Cafeteria Luna\n", pantalla);
            // A client whose order is for another day is not listed under Monday.
            Assert.DoesNotContain("Hotel Sol", pantalla);

            // the second client's printer button (the first is the page's)
            Hacer("tap impresora.png #3");
            Assert.Contains("PREDEFINIDOS Lunes\n", telefono.Impreso());
            Assert.Contains("Cliente: Cafeteria Luna\nHielo cubito 2kg               4\n", telefono.Impreso());
            // Only the chosen client's order is printed.
            Assert.DoesNotContain("Bar Pepe", telefono.Impreso());

            telefono.BorrarImpreso();
            // The page's own button asks first and then prints every client of the day.
            Assert.Contains("predefinidos de Lunes ? [Si] [No]", Hacer("tap impresora.png"));
            Hacer("answer Si");
            Assert.Contains("Cliente: Bar Pepe\nHielo cubito 2kg              10\nAgua mineral 1.5L              6\n", telefono.Impreso());
            Assert.Contains("Cliente: Cafeteria Luna\nHielo cubito 2kg               4\n", telefono.Impreso());
        }

        [Fact]
        public void LosPredefinidosDeProductosSumanLosClientesDelTipoYSeImprimen()
        {
            EntrarEnPredefinidos();
            string pantalla = Hacer("tap Info. Pred. productos", "tap Lunes");

            // 14 is the 10 of the seeded order plus the 4 added by the constructor; the 6 of water
            // comes from one client only.
            Assert.Contains("Label: Hielo cubito 2kg\nLabel: 14\nLabel: Agua mineral 1.5L\nLabel: 6\n", pantalla);
            Assert.DoesNotContain("Cerveza", pantalla);

            Hacer("tap impresora.png");
            Assert.Contains("PREDEFINIDOS Lunes\nFecha: ", telefono.Impreso());
            Assert.Contains("Empleado: Juan\n--------------------------------\nHielo cubito 2kg              14\nAgua mineral 1.5L              6\n", telefono.Impreso());
        }

        [Fact]
        public void SinTipoElegidoOSinImpresoraNoSeImprimeYSeAvisa()
        {
            // No printer is stored here, so the print paths end either in the no-data message or
            // in the not-connected message.
            EntrarEnPredefinidos(impresora: null);

            // With no day chosen there is nothing to print; once a day is chosen, the missing
            // printer is reported instead.
            Assert.Contains("No hay datos para imprimir", Hacer("tap Info. Pred. productos", "tap impresora.png"));
            Assert.Contains("La impresora no esta conectada.", Hacer("answer Aceptar", "tap Jueves", "tap impresora.png"));

            Assert.Contains("No hay datos para imprimir", Hacer("answer Ok", "back", "tap Info. Pred. Clientes", "tap impresora.png"));
            // Declining the page-wide confirmation prints nothing; a per-client button then
            // reaches the missing printer.
            Hacer("answer Aceptar", "tap Jueves", "tap impresora.png", "answer No");
            Assert.Contains("La impresora no esta conectada.", Hacer("tap impresora.png #2"));
            Assert.Equal("(nothing printed)", telefono.Impreso());
        }
    }
}
