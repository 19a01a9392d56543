/*
 * Tests orders on the phone. It covers creating an order with lines, validation and the server's
 * rejection. It then covers the pending-order list: its map, worker assignment, completion, and a
 * delivery note that becomes a sale. The constructor swaps in freshly loaded seed collections for
 * the order-related lists and counters, because the tests change orders, stock, tickets and client
 * products on the one server the class shares. Assertions match the phone's rendered screen text,
 * where rows are numbered from 1 and row buttons are tapped by label and row, as in X #1.
 */
using System;
using System.Linq;
using Server;
using Xunit;

namespace PrisaRel.Tests
{
    public class PedidosTests : PruebaTelefono
    {
        public PedidosTests(ServidorPrueba servidor) : base(servidor)
        {
            // the class's server is shared: each test starts from the seeded orders, stock and clients
            var semilla = Datos.Cargar(null);
            // Whole collections from a new load are assigned, so changes left by the previous test
            // are dropped. The tuple assignment replaces all seven members in one statement.
            var d = servidor.Datos;
            (d.Pedidos, d.PedidosDesglose, d.Notificaciones, d.Stocks, d.UltimoTicket, d.Clientes, d.ClientesProductos) =
                (semilla.Pedidos, semilla.PedidosDesglose, semilla.Notificaciones, semilla.Stocks, semilla.UltimoTicket, semilla.Clientes, semilla.ClientesProductos);
        }

        string AbrirPedidoDe(string cliente)
        {
            Entrar("vendedor");
            // The search bar text filters the clients, and the first matching row opens the order
            // form for that client.
            return Hacer("tap Pedidos", "tap Registrar pedido", "type remolqueSBar " + cliente, "row expedientesListView 1");
        }

        /// <summary>
        /// A location fix is given before opening pending orders. The login screen text and the
        /// list screen text are joined, and tests match only the part they need.
        /// </summary>
        string PedidosPendientes() => Entrar("vendedor") + Hacer("gps 40.41 -3.70", "tap Pedidos", "tap Pedidos pendientes");

        [Fact]
        public void RegistrarUnPedidoLoGuardaEnElServidorYEnviaLaNotificacion()
        {
            string pantalla = AbrirPedidoDe("Bar");
            Assert.Contains("Label clienteLabel: Bar Pepe\n", pantalla);
            Assert.Contains("Picker PickerEmpleado: {Juan Garcia Lopez | Luis Sanz Gil | Ana Torres Vega | Maria Ortega Diaz | Carlos Navarro Paz}", pantalla);

            pantalla = Hacer("pick PickerProducto Hielo cubito 2kg", "type entryCantidad 4", "tap Añadir producto",
                "pick PickerProducto Agua mineral 1.5L", "type entryCantidad 2", "tap Añadir producto");
            // Lines show quantity and product in the order added. Tapping a row removes it,
            // leaving only the water line.
            Assert.Contains("Productos registrados:2\nListView expedientesListView: 2 rows\n  1. 4 | Hielo cubito 2kg\n  2. 2 | Agua mineral 1.5L\n", pantalla);
            Assert.Contains("Productos registrados:1\nListView expedientesListView: 1 row\n  1. 2 | Agua mineral 1.5L\n", Hacer("row expedientesListView 1"));

            pantalla = Hacer("pick PickerPrioridad Alta", "pick PickerEmpleado Maria Ortega Diaz", "type entryObservaciones Por la tarde",
                "date DatePickerFechaPedido 20/12/2026", "tap Registrar pedido");
            Assert.Contains("Pedido registrado correctamente.", pantalla);

            // The count assertions elsewhere show four seeded orders, so the new one is the only
            // id above 4.
            var pedido = servidor.Datos.Pedidos.Single(p => p.Id > 4);
            // Priority Alta is stored as 3 and the picked worker as 105. The observation text goes
            // into the Pedido field, and the order is not yet served.
            Assert.Equal((1, 3, (int?)105, 101, "Por la tarde", new DateTime(2026, 12, 20), false),
                (pedido.IdCliente, pedido.IdPrioridad, pedido.IdEmpleadoAsignado, pedido.IdEmpleadoPedido, pedido.Pedido, pedido.FechaPedido.Date, pedido.Servido));
            var linea = Assert.Single(servidor.Datos.LineasDePedido(pedido.Id));
            Assert.Equal((3, 2), (linea.IdProducto, linea.Cantidad));

            // Exactly one notification is queued, with one tag. The time reads 00:00:00 because
            // only a date was picked.
            var aviso = Assert.Single(servidor.Datos.Notificaciones);
            Assert.Equal(("NUEVO PEDIDO", "E1"), (aviso.sender, Assert.Single(aviso.tags)));
            Assert.StartsWith("\nPrioridad: ALTA\nCliente:Bar Pepe\nFecha pedido: 20-12-2026\nHora pedido: 00:00:00\n", aviso.content);
            Assert.EndsWith("Pedido 1:Agua mineral 1.5L\nCantidad: 2\n----------------------\nObservaciones: Por la tarde\n", aviso.content);
        }

        [Fact]
        public void SinProductoCantidadOPrioridadNadaSeAnadeNiSeEnviaYSinLineasSeConfirma()
        {
            AbrirPedidoDe("Bar");

            Assert.Contains("Seleccione el producto", Hacer("tap Añadir producto"));
            Assert.Contains("Introduzca el cantidad", Hacer("answer Ok", "pick PickerProducto Hielo cubito 2kg", "tap Añadir producto"));
            // A quantity of zero, a decimal or a negative number is refused like an empty one, so
            // only whole positive quantities add a line.
            Assert.Contains("Introduzca el cantidad", Hacer("answer Ok", "type entryCantidad 0", "tap Añadir producto"));
            Assert.Contains("Introduzca el cantidad", Hacer("answer Ok", "type entryCantidad 1,5", "tap Añadir producto"));
            Assert.Contains("Introduzca el cantidad", Hacer("answer Ok", "type entryCantidad -2", "tap Añadir producto"));
            Assert.Contains("Productos registrados:0", Hacer("answer Ok"));

            // An order with no lines asks first. No cancels it, and Si still needs a priority, so
            // nothing reaches the server until one is picked.
            Assert.Contains("El pedido no tiene productos asignados. / ¿Desea continuar? [Si] [No]", Hacer("tap Registrar pedido"));
            Assert.Contains("Seleccione la prioridad", Hacer("answer No", "tap Registrar pedido", "answer Si"));
            Assert.Equal(4, servidor.Datos.Pedidos.Count);

            Assert.Contains("Pedido registrado correctamente.", Hacer("answer Ok", "pick PickerPrioridad Baja", "tap Registrar pedido", "answer Si"));
            var pedido = servidor.Datos.Pedidos.Single(p => p.Id > 4);
            // Baja is stored as priority 1. With no worker picked, the assignment stays null.
            Assert.Equal((1, (int?)null), (pedido.IdPrioridad, pedido.IdEmpleadoAsignado));
            Assert.Empty(servidor.Datos.LineasDePedido(pedido.Id));
        }

        [Fact]
        public void UnProductoQueElClienteYaNoCompraSeRechazaConElTextoDelServidor()
        {
            AbrirPedidoDe("Bar");
            // The client-product link is switched off after the form is open, so the server, not
            // the form, rejects the order.
            servidor.Datos.ClientesProductos.Single(f => f.IdCliente == 1 && f.IdProducto == 3).Activo = false;

            string pantalla = Hacer("pick PickerProducto Agua mineral 1.5L", "type entryCantidad 2", "tap Añadir producto",
                "pick PickerPrioridad Media", "tap Registrar pedido");

            Assert.Contains("ALERT \"ERROR\": El cliente no compra el producto Agua mineral 1.5L", pantalla);
            Assert.Equal(4, servidor.Datos.Pedidos.Count);
            // A rejected order creates neither an order nor a notification.
            Assert.Empty(servidor.Datos.Notificaciones);
        }

        [Fact]
        public void LosPedidosPendientesSeOrdenanSeGuiaSeAsignanYSeMarcanHechos()
        {
            string pantalla = PedidosPendientes();
            // Rows are sorted by date, then time. An order with no assigned worker shows no name,
            // and observations follow the lines after Obs:.
            Assert.Contains("ListView expedientesListView: 3 rows\n" +
                "  1. 1 | [] | 01-12-2026 | 09:30:00 | Cafeteria Luna | Maria Ortega Diaz | 3 de Hielo picado 5kg-- | [X] | [A] | [Z]\n" +
                "  2. 2 | [] | 02-12-2026 | 08:15:00 | Hotel Sol | 2 de Vasos de plastico 50u-- | [X] | [A] | [Z]\n" +
                "  3. 3 | [] | 02-12-2026 | 11:00:00 | Bar Pepe | Juan Garcia Lopez | 5 de Hielo cubito 2kg--6 de Agua mineral 1.5L-- / Obs:Antes de las 12 | [X] | [A] | [Z]\n", pantalla);

            // The POI button of row 2 opens a map at that client's coordinates.
            Assert.Contains("MAP: 39.8628,-4.0273 Cliente\n", Hacer("tap POI.png #2"));

            // Z opens a popup listing workers by first name. Aceptar with no pick is refused.
            // After a pick the popup closes, and the order in row 2, id 3, gets worker 103.
            Assert.Contains("Picker PickerAlmacen: {Juan | Luis | Ana | Maria | Carlos}", Hacer("tap Z #2"));
            Assert.Contains("Selecciona el trabajador", Hacer("tap Aceptar"));
            Assert.DoesNotContain("POPUP", Hacer("answer OK", "pick PickerAlmacen Luis", "tap Aceptar"));
            Assert.Equal(103, servidor.Datos.Pedidos.Single(p => p.Id == 3).IdEmpleadoAsignado);

            // Screen rows follow the sorted order, not the order ids: row 1 here is order 2.
            // Completing it removes that row, and the list renumbers.
            Assert.Contains("¿Desea marcar el pedido como realizado?", Hacer("tap X #1"));
            Assert.Contains("Pedido completado correctamente", Hacer("answer Si"));
            pantalla = Hacer("answer Ok");
            Assert.Contains("ListView expedientesListView: 2 rows\n  1. 1 | [] | 02-12-2026 | 08:15:00 | Hotel Sol | Luis Sanz Gil |", pantalla);
            var hecho = servidor.Datos.Pedidos.Single(p => p.Id == 2);
            Assert.Equal((true, (int?)101, (DateTime?)DateTime.Today), (hecho.Servido, hecho.IdEmpleadoServido, hecho.FechaServido?.Date));
            // Completing an order without a delivery note leaves the ticket counter at its seeded
            // 120.
            Assert.Equal(120, servidor.Datos.UltimoTicket);
        }

        [Fact]
        public void GenerarElAlbaranLlevaALaVentaConLasLineasDelPedido()
        {
            // Stock is read through Existencias(2, 1) before the note, so the later check sees
            // exactly 5 units taken out.
            int hielo = servidor.Datos.Existencias(2, 1);
            PedidosPendientes();

            Assert.Contains("¿Desea generar el albarán?", Hacer("tap A #3"));
            Assert.Contains("Pedido completado correctamente", Hacer("answer Si"));
            string pantalla = Hacer("answer Ok");

            Assert.Contains("(ClientePage)", pantalla);
            Assert.Contains("Label clienteLabel: Bar Pepe\n", pantalla);
            // The note takes the next ticket number: 121 after the seeded 120, written after T
            // with leading zeros to six digits.
            Assert.Contains("Label ticketLabel: T000121\n", pantalla);
            // Each sale line shows product, unit price, quantity and total. For example, 1,5 times
            // 5 is 7,5, and 0,66 times 6 is 3,96.
            Assert.Contains("ListView ventasListView: 2 rows\n  1. Hielo cubito 2kg | 1,5 | 5 | 7,5 | [X]\n  2. Agua mineral 1.5L | 0,66 | 6 | 3,96 | [X]\n", pantalla);
            var lineas = servidor.Datos.LineasDeTicket("T000121", 1);
            Assert.Equal(new[] { 5, 6 }, lineas.Select(s => s.Cantidad));
            Assert.All(lineas, s => Assert.Equal((2, 3, 1, 101), (s.IdAlmacenOrigen.Value, s.IdAccion, s.IdEstadoAlbaran, s.IdTrabajadorDescarga)));
            Assert.Equal(hielo - 5, servidor.Datos.Existencias(2, 1));
            Assert.True(servidor.Datos.Pedidos.Single(p => p.Id == 1).Servido);

            // Going back shows the pending list one order shorter.
            Assert.Contains("ListView expedientesListView: 2 rows\n", Hacer("back"));
        }

        [Fact]
        public void UnaFilaSinUbicacionSinStockOYaServidaAvisaYNoCambiaNada()
        {
            // Client 2 losing its latitude makes the map button of its row, row 1, report missing
            // locations instead of opening a map.
            servidor.Datos.ClientePorId(2).Latitud = null;
            int movimientos = servidor.Datos.Stocks.Count;
            PedidosPendientes();

            string pantalla = Hacer("tap POI.png #1");
            Assert.Contains("No hay ubicaciones definidas", pantalla);
            Assert.DoesNotContain("MAP:", pantalla);

            // The note for row 2 fails for lack of stock. It must change neither the order, the
            // stock movements nor the ticket counter.
            Assert.Contains("No hay stock disponible.", Hacer("answer Cerrar", "tap A #2", "answer Si"));
            Assert.False(servidor.Datos.Pedidos.Single(p => p.Id == 3).Servido);
            Assert.Equal((movimientos, 120), (servidor.Datos.Stocks.Count, servidor.Datos.UltimoTicket));

            // Marking the order served on the server after the list loaded makes the phone's
            // outdated row hit the server's already-served check.
            servidor.Datos.Pedidos.Single(p => p.Id == 2).Servido = true;
            Assert.Contains("El pedido ha sido servido previamente.", Hacer("answer Ok", "tap A #1", "answer Si"));
            Assert.Equal(movimientos, servidor.Datos.Stocks.Count);
        }

        [Fact]
        public void MisPedidosPendientesSonSoloLosAsignadosAlTrabajador()
        {
            Entrar("vendedor");
            string pantalla = Hacer("tap Pedidos", "tap Mis pedidos pendientes");

            // Only the order assigned to the logged-in worker is listed, and its row has no Z
            // assignment button.
            Assert.Contains("ListView expedientesListView: 1 row\n" +
                "  1. 1 | [] | 02-12-2026 | 11:00:00 | Bar Pepe | Juan Garcia Lopez | 5 de Hielo cubito 2kg--6 de Agua mineral 1.5L-- / Obs:Antes de las 12 | [X] | [A]\n", pantalla);
            // With a single row, the POI tap needs no row number.
            Assert.Contains("MAP: 40.4168,-3.7038 Cliente\n", Hacer("tap POI.png"));
        }
    }
}
