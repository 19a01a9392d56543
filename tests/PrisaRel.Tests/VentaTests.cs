/*
 * Covers selling to a client from the seller's van: adding products, refusals for missing stock or
 * credit, deleting the last line, loading a predefined order, and issuing a simplified invoice.
 * Each test opens a client through AbrirCliente and drives the sale page with Hacer. It then
 * compares the screen with the server's records of stock lines, warehouse quantities, requests and
 * invoices. LineasDelTicket ties screen and server together: it takes the ticket of the last stock
 * line and requires the page to show it.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PrisaRel.Tests
{
    public class VentaTests : PruebaTelefono
    {
        public VentaTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>Logs in as vendedor and opens the sale page of the client found by the text (van Furgoneta 1, IdAlmacen 2).</summary>
        string AbrirCliente(string busqueda)
        {
            Entrar("vendedor");
            // The gps step gives the phone a position once the client's sale page is open.
            return Hacer("tap Registrar venta", "type remolqueSBar " + busqueda, "row expedientesListView 1", "gps 40.4168 -3.7038");
        }

        /// <summary>The server's lines of the last ticket registered, once the page shows its number.</summary>
        List<Server.Stock> LineasDelTicket(string pantalla, int idCliente)
        {
            // Relies on the ticket just created being the last stock line on the server.
            string ticket = servidor.Datos.Stocks.Last().Ticket;
            Assert.Contains("ticketLabel: " + ticket, pantalla);
            return servidor.Datos.LineasDeTicket(ticket, idCliente);
        }

        [Fact]
        public void VentaDeDosProductosDesdeElMenu()
        {
            AbrirCliente("pepe");
            // Quantity of product 1 in warehouse 2 before anything is sold.
            int antes = servidor.Datos.Existencias(2, 1);
            string pantalla = Hacer("type StepCantidad 3", "row productosListView Hielo cubito", "type entryCantidad 2", "row productosListView Agua");

            // Each row is price, quantity and amount: 1,5 × 3 = 4,5 and 0,66 × 2 = 1,32, so the
            // total is 5,82.
            Assert.Contains("1. Hielo cubito 2kg | 1,5 | 3 | 4,5", pantalla);
            Assert.Contains("2. Agua mineral 1.5L | 0,66 | 2 | 1,32", pantalla);
            Assert.Contains("lblTotal: 5,82€", pantalla);
            var lineas = LineasDelTicket(pantalla, 1);
            Assert.Equal(new[] { 3, 2 }, lineas.Select(s => s.Cantidad));
            // Both lines leave warehouse 2 in state 1, and product 1's stock there drops by the 3
            // sold.
            Assert.All(lineas, s => Assert.Equal((2, 1), (s.IdAlmacenOrigen.Value, s.IdEstadoAlbaran)));
            Assert.Equal(antes - 3, servidor.Datos.Existencias(2, 1));
            // Cancelling the bulk entry adds no line, so the ticket still has two.
            Assert.Equal(2, LineasDelTicket(Hacer("tap btnMasivo", "type Cantidad 2", "tap Cancelar"), 1).Count);

            pantalla = Hacer("tap btnInfo");
            Assert.Contains("POPUP (PopUpInfoVentas)", pantalla);
            Assert.Contains("Label: " + lineas[0].Ticket, pantalla);

            Xamarin.Essentials.SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();
            Hacer("tap Aceptar", "tap btnFinger");
            string impreso = telefono.Impreso("Impresora-BT");
            Assert.Contains(lineas[0].Ticket, impreso);
            Assert.Contains("Bar Pepe", impreso);
            Assert.StartsWith("<1D>v0", impreso); // the seeded logo (GS v 0) before the ticket's text
        }

        [Fact]
        public void SinStockOSinCreditoNoSeVendeYElAlbaranNuevoSeBorra()
        {
            AbrirCliente("pepe");
            // With no stock in the van, the sale is refused.
            string pantalla = Hacer("row productosListView Vasos");
            Assert.Contains("No hay stock de Vasos de plastico 50u disponible en ese almacén", pantalla);
            pantalla = Hacer("answer OK");
            Assert.DoesNotContain("ticketLabel", pantalla);
            // After the alert, the new note is deleted on the server through borrarTicket and the
            // page shows no ticket.
            Assert.Contains(servidor.Datos.Peticiones, p => p.Ruta == "/api/Stocks/borrarTicket" && p.Estado == 200);

            // Ultramarinos Rosa owes 39.50 of her 50 of credit, and pays later (PENDIENTE).
            Hacer("back", "type remolqueSBar rosa", "row expedientesListView 1", "type entryCantidad 10");
            // 10 × 1,67 = 16,70 is more than the 10,50 of credit left. No line is added, so this
            // client's stock lines stay at two.
            Assert.Contains("El cliente ha superado el credito disponible", Hacer("row productosListView Hielo"));
            Assert.Equal(2, servidor.Datos.Stocks.Count(s => s.IdCliente == 3));
            // Paying at once (COBRADO) lets the same 10 units through.
            Assert.Contains("1. Hielo cubito 2kg | 1,67 | 10 | 16,7", Hacer("answer Ok", "pick PickerFormaPago COBRADO", "row productosListView Hielo"));

            // Hotel Sol's predefined order holds glasses, which the van lacks.
            Hacer("back", "type remolqueSBar hotel", "row expedientesListView 1", "answer Ok", "tap btnPredefinido", "answer Si");
            Assert.Contains("No hay stock disponible. / Se eliminará el Ticket completo.", Hacer("row PredefinidosListView Semanal"));
            // The whole ticket is removed, leaving client 4 with no stock lines.
            Assert.DoesNotContain(servidor.Datos.Stocks, s => s.IdCliente == 4);
        }

        [Fact]
        public void BorrarLaUltimaLineaBorraElAlbaran()
        {
            AbrirCliente("hotel");
            int antes = servidor.Datos.Existencias(2, 2);
            // The answer Ok closes the alert this client's page shows on opening, as in the
            // previous test.
            Hacer("answer Ok", "row productosListView Hielo picado");
            int id = servidor.Datos.Stocks.Single(s => s.IdCliente == 4).Id;

            Assert.Contains("¿Desea eliminar la venta de Hielo picado 5kg?", Hacer("row ventasListView 1"));
            string pantalla = Hacer("answer Si", "answer Ok");

            Assert.Contains("ventasListView: 0 rows", pantalla);
            Assert.DoesNotContain("ticketLabel", pantalla);
            Assert.DoesNotContain(servidor.Datos.Stocks, s => s.IdCliente == 4);
            // Deleting the only line sends a DELETE for its id and returns the quantity to
            // warehouse 2.
            Assert.Contains(servidor.Datos.Peticiones, p => p.Metodo == "DELETE" && p.Consulta == "?id=" + id && p.Estado == 200);
            Assert.Equal(antes, servidor.Datos.Existencias(2, 2));
        }

        [Fact]
        public void PedidoPredefinido()
        {
            AbrirCliente("pepe");
            Hacer("tap btnPredefinido", "answer Si");
            Assert.Contains("No hay pedidos predefinidos", Hacer("tap Cancelar"));

            // After choosing PENDIENTE as the payment, the client's Monday and Thursday orders are
            // offered.
            string pantalla = Hacer("answer Ok", "pick PickerFormaPago PENDIENTE", "tap btnPredefinido", "answer Si");
            Assert.Contains("1. Lunes", pantalla);
            Assert.Contains("2. Jueves", pantalla);
            Assert.Contains("Venta registrada correctamente", Hacer("row PredefinidosListView Lunes"));
            pantalla = Hacer("answer Ok");

            // 10 × 1,5 = 15 and 6 × 0,66 = 3,96, the Monday order's lines.
            Assert.Contains("Hielo cubito 2kg | 1,5 | 10 | 15", pantalla);
            Assert.Contains("Agua mineral 1.5L | 0,66 | 6 | 3,96", pantalla);
            var lineas = LineasDelTicket(pantalla, 1);
            Assert.Equal(new[] { 10, 6 }, lineas.Select(s => s.Cantidad));
            // These lines carry action 3 and state 3, unlike the state 1 of the first test's sale.
            Assert.All(lineas, s => Assert.Equal((2, 3, 3), (s.IdAlmacenOrigen.Value, s.IdAccion, s.IdEstadoAlbaran)));
        }

        [Fact]
        public void FacturaSimplificada()
        {
            AbrirCliente("norte");
            // An empty note cannot be invoiced.
            Assert.Contains("El albaran no esta completo", Hacer("tap btnFSimplificada"));

            Xamarin.Essentials.SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();
            Hacer("answer Ok", "row productosListView Hielo", "tap btnFSimplificada", "answer Si");
            Assert.Contains("Gasolinera Norte", telefono.Impreso("Impresora-BT"));

            var factura = servidor.Datos.Facturas.Single();
            // One F2 invoice for client 5: 1,65 in total with 0,15 of tax, which is 1,50 plus 10%.
            Assert.Equal((5, 1.65m, 0.15m, "F2"), (factura.IdCliente, factura.TotalLinea.Value, factura.TotalIva.Value, factura.TipoFactura));
            Assert.All(servidor.Datos.Stocks.Where(s => s.IdCliente == 5), s => Assert.True(s.Facturado));
            // Once invoiced, the note refuses new lines.
            Assert.Contains("El albarán está facturado. / No se puede modificar", Hacer("row productosListView Agua"));
        }
    }
}
