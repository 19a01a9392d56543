/*
 * Writes delivery-note lines straight into the server data with Vender, then opens the
 * consultation pages on the phone and reads figures back through Tras, which pairs each label with
 * the text that follows it. Every expected amount is a client's price times a quantity, summed by
 * ticket, state and worker, as the worked numbers below trace. The warehouse-state test adds a
 * warehouse under the data lock and removes it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Server;
using Xunit;

namespace PrisaRel.Tests
{
    /// <summary>
    /// Consultations. Each test sells on a day of its own (the class shares one server), as the sale
    /// page posts its lines; workers 101 = vendedor (Juan), 105 = jefe (Maria).
    /// </summary>
    public class ConsultasTests : PruebaTelefono
    {
        public ConsultasTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>A delivery-note line as the sale page posts it: the client's price, the worker's van, state 1/2/3, IdAccion 6 = return.</summary>
        Stock Vender(int idTrabajador, int idCliente, int idProducto, int cantidad, int estado, string ticket, DateTime dia, int idAccion = 3)
        {
            var datos = servidor.Datos;
            // Builds and registers the line under datos.Bloqueo, the same lock the warehouse test
            // takes to change the shared warehouse list.
            lock (datos.Bloqueo)
            {
                var cliente = datos.ClientePorId(idCliente);
                var linea = Datos.LineaDeVenta(datos.PrecioDe(cliente, datos.ProductoPorId(idProducto)), cantidad);
                var usuario = datos.Usuarios.First(u => u.IdTrabajador == idTrabajador);
                linea.IdTrabajadorDescarga = idTrabajador;
                linea.IdEstadoAlbaran = estado;
                linea.Ticket = ticket;
                linea.IdAccion = idAccion;
                linea.IdFlujo = 2;
                // A return (action 6) fills the destination warehouse IdAlmacen, while a sale
                // fills IdAlmacenOrigen; both use the worker's own van.
                if (idAccion == 6) linea.IdAlmacen = usuario.IdAlmacen;
                else linea.IdAlmacenOrigen = usuario.IdAlmacen;
                // All three dates fall at 10:00 of the given day, which is the time the note list
                // shows (10:00:00, or 10:00:34 when a test adds 34.5 seconds).
                linea.Fecha = linea.FechaAlta = linea.FechaMovil = new DateTimeOffset(dia.AddHours(10));
                // Only collected lines (state 1) get a collector and a collection date; tests that
                // model a later collection set these fields afterwards on the returned line.
                if (estado == 1)
                {
                    linea.IdEmpleadoCobro = usuario.Id;
                    linea.FechaCobro = linea.FechaAlta;
                }
                return datos.Registrar(linea);
            }
        }

        /// <summary>The texts of the labels that follow each label reading <paramref name="etiqueta"/>.</summary>
        List<string> Tras(string etiqueta)
        {
            var textos = telefono.Textos();
            // Matches are exact, and a label in last place has no follower and is skipped. For the
            // texts Total:, 55,5€, Vale:, 16,5€ the call Tras("Total:") gives [55,5€]; "Total a
            // entregar" and "Total a entregar:" are different labels.
            return textos.Select((t, i) => (t, i)).Where(x => x.t == etiqueta && x.i + 1 < textos.Count).Select(x => textos[x.i + 1]).ToList();
        }

        [Fact]
        public void MisVentasDeUnDiaMuestranCadaTicketConSusLineasYLosCuatroTotales()
        {
            var dia = new DateTime(2027, 1, 4);
            Vender(101, 1, 1, 4, 1, "T900001", dia);
            Vender(101, 1, 2, 5, 1, "T900001", dia);
            Vender(101, 2, 1, 10, 2, "T900002", dia);
            Vender(101, 1, 3, 25, 3, "T900003", dia);
            Vender(105, 4, 1, 2, 1, "T900004", dia);

            Entrar("vendedor");
            string pantalla = Hacer("tap Resumen diario");
            // The vendedor's daily-summary menu lacks the all-workers summary that jefe opens in
            // the later tests.
            Assert.DoesNotContain("Resumen total", pantalla);
            pantalla = Hacer("tap Ventas", "date " + dia.ToString("dd/MM/yyyy"), "tap Lupa.png");
            // Worker 101's day: T900001 is collected, 4 × 1,5 = 6 plus 5 × 3,3 = 16,5, giving
            // 22,5; the other two tickets come to 16,5 each, so the total is 55,5.
            Assert.Equal(new[] { "55,5€", "16,5€", "16,5€", "22,5€" }, new[] { "Total:", "Vale:", "Pdte.:", "Cobrado:" }.Select(e => Tras(e).Single()));
            Assert.Contains("CarouselView carouselConductores: 3 items", pantalla);
            Assert.Contains("Bar Pepe | Cobrado | TICKET | T900001", pantalla);
            Assert.Contains("Hielo cubito 2kg | 1,5 | 4 | 6", pantalla);
            Assert.Contains("Hielo picado 5kg | 3,3 | 5 | 16,5", pantalla);
            // The per-ticket total is written with a period, unlike the comma-formatted totals
            // above.
            Assert.Equal("22.5", Tras("total:").Single());
            Assert.DoesNotContain("T900004", pantalla);

            // A client whose notes hide prices: "--" on its lines and 0 as its ticket's total.
            pantalla = Hacer("row 2");
            Assert.Contains("Cafeteria Luna | Vale | TICKET | T900002", pantalla);
            Assert.Contains("Hielo cubito 2kg | -- | 10 | --", pantalla);
            // The hidden prices still count in the day's totals above; only this ticket's own
            // total shows 0.
            Assert.Equal("0", Tras("total:").Single());
        }

        [Fact]
        public void LosAlbaranesDelDiaSeAgrupanPorEmpleado()
        {
            var dia = new DateTime(2027, 1, 5);
            // 34.5 seconds after 10:00 shows below as 10:00:34, with the half second dropped.
            Vender(101, 1, 1, 4, 1, "T900011", dia.AddSeconds(34.5));
            Vender(105, 4, 1, 2, 3, "T900012", dia);

            Entrar("vendedor");
            string pantalla = Hacer("tap Resumen diario", "tap Consulta albaranes", "date EntryFecha " + dia.ToString("dd/MM/yyyy"), "tap btnFinger");
            Assert.Contains("Button: [Juan]", pantalla);
            Assert.Contains("Button: [Maria]", pantalla);

            pantalla = Hacer("tap Maria");
            Assert.Contains("Label: T900012", pantalla);
            Assert.Contains("Label: Hotel Sol", pantalla);
            Assert.Contains("Label: Pdte. cobro   10:00:00", pantalla);
            Assert.Contains("Label: 3,1", pantalla);
            Assert.DoesNotContain("T900011", pantalla);
            Assert.Contains("Label: Cobrado   10:00:34\n", Hacer("tap Juan").Replace("\r", ""));
        }

        [Fact]
        public void ElResumenTotalDaUnBloquePorTrabajadorConLoQueEntregaYLosTotales()
        {
            var dia = new DateTime(2027, 1, 7);
            Vender(101, 1, 1, 4, 1, "T900021", dia);
            Vender(101, 1, 2, 5, 1, "T900021", dia);
            Vender(101, 1, 5, 10, 3, "T900022", dia);
            Vender(101, 2, 1, 10, 2, "T900023", dia);
            Vender(101, 1, 1, 2, 1, "T900024", dia, idAccion: 6);
            // Yesterday's pending note, turned collected today by worker 101: it is not one of
            // today's sales but shows under Alb. pdte. cobrados as 5 × 3,3 = 16,50.
            var anterior = Vender(101, 1, 2, 5, 3, "T900020", dia.AddDays(-1));
            anterior.IdEstadoAlbaran = 1;
            anterior.IdEmpleadoCobro = 101;
            anterior.FechaCobro = new DateTimeOffset(dia.AddHours(12));
            Vender(105, 4, 1, 2, 1, "T900025", dia);

            Entrar("jefe");
            Hacer("tap Resumen diario", "tap Resumen total", "date EntFecconResumen " + dia.ToString("dd/MM/yyyy"), "tap Lupa.png");

            var textos = telefono.Textos();
            Assert.Equal(new[] { "Resumen total de Juan", "Resumen total de Maria" }, textos.Where(t => t.StartsWith("Resumen total de")));
            // Juan: collected 22.50, pending 10.90, voucher 16.50, yesterday's note collected today 16.50, a return paid back 3.00.
            Assert.Equal(new[] { "25,60€", "22,50€", "3,10€" }, Tras("Albaranes cobrados:"));
            Assert.Equal("10,90€", Tras("Albaranes pdte:")[0]);
            Assert.Equal("16,50€", Tras("Alb. pdte. cobrados:")[0]);
            Assert.Equal("16,50€", Tras("Albaranes vales:")[0]);
            Assert.Equal("3,00€", Tras("Dev. Abonadas:")[1]);
            // Worker 101 hands in 22,50 + 16,50 − 3,00 = 36,00 (collected plus late-collected,
            // minus the 2 × 1,5 return); pending and voucher notes are not included. 36,00 + 3,10
            // = 39,10 below.
            Assert.Equal(new[] { "36,00€", "3,10€" }, Tras("Total a entregar"));
            Assert.Equal("39,10€", Tras("Total a entregar:").Single());
        }

        [Fact]
        public void MiResumenDiarioMuestraSoloMisTotales()
        {
            var dia = new DateTime(2027, 1, 8);
            Vender(101, 1, 1, 4, 1, "T900031", dia);
            Vender(105, 4, 1, 2, 1, "T900032", dia);

            Entrar("vendedor");
            string pantalla = Hacer("tap Resumen diario", "tap Resumen diario", "date EntFecconResumen " + dia.ToString("dd/MM/yyyy"), "tap Lupa.png");

            Assert.Contains("(ResumenConsultaPage)", pantalla);
            Assert.Contains("Label: Furgoneta 1", pantalla);
            Assert.Contains("Resumen total de Juan", pantalla);
            Assert.DoesNotContain("Maria", pantalla);
            // Both collected labels read 4 × 1,5 = 6,00; worker 105's sale is not counted.
            Assert.Equal(new[] { "6,00€", "6,00€" }, Tras("Albaranes cobrados:"));
            Assert.Equal("6,00€", Tras("Total a entregar:").Single());
        }

        [Fact]
        public void ElEstadoDeAlmacenesOcultaLosVaciosYLosProductosSinStockHastaMarcarlos()
        {
            lock (servidor.Datos.Bloqueo)
                servidor.Datos.Almacenes.Add(new Almacen { Id = 9, Nombre = "Furgoneta 9", IdTipoAmacen = 2, Tipo = "Vehiculo" });
            try
            {
                Entrar("vendedor");
                string pantalla = Hacer("tap Almacenes", "tap Furgoneta 1");
                Assert.Contains("Button: [Furgoneta 1]", pantalla);
                Assert.DoesNotContain("Furgoneta 9", pantalla);
                // Stock of every product in Furgoneta 1 (warehouse 2), read from the server;
                // products at zero must have no following label, the others their units.
                var existencias = servidor.Datos.Productos.ToDictionary(p => p.Nombre, p => servidor.Datos.Existencias(2, p.Id));
                Assert.Equal(0, existencias["Vasos de plastico 50u"]);
                foreach (var (producto, unidades) in existencias)
                    Assert.Equal(unidades == 0 ? new string[0] : new[] { unidades.ToString() }, Tras(producto));

                Hacer("toggle checkBoxProductos", "tap Furgoneta 1");
                Assert.Equal(new[] { "0" }, Tras("Vasos de plastico 50u"));
                Assert.Contains("Button: [Furgoneta 9]", Hacer("toggle checkBoxAlmacenes"));
            }
            finally
            {
                lock (servidor.Datos.Bloqueo) servidor.Datos.Almacenes.RemoveAll(a => a.Id == 9);
            }
        }

        [Fact]
        public void UnAlbaranCobradoOtroDiaQuedaPendienteElDiaDeVentaYCuentaAlQueLoCobraElDiaDelCobro()
        {
            var dia = new DateTime(2027, 1, 10);
            // Sold as pending, then marked collected by worker 105 at 09:00 the next day.
            var linea = Vender(101, 1, 2, 5, 3, "T900041", dia);
            linea.IdEstadoAlbaran = 1;
            linea.IdEmpleadoCobro = 105;
            linea.FechaCobro = new DateTimeOffset(dia.AddDays(1).AddHours(9));

            Entrar("jefe");
            Hacer("tap Resumen diario", "tap Resumen total", "date EntFecconResumen " + dia.ToString("dd/MM/yyyy"), "tap Lupa.png");
            Assert.Equal(new[] { "Resumen total de Juan" }, telefono.Textos().Where(t => t.StartsWith("Resumen total de")));
            // On the sale day the note counts as pending for worker 101, and nothing is collected.
            Assert.Equal("16,50€", Tras("Albaranes pdte:").Single());
            Assert.Equal(new[] { "0,0€", "0,0€" }, Tras("Albaranes cobrados:"));

            Hacer("date EntFecconResumen " + dia.AddDays(1).ToString("dd/MM/yyyy"), "tap Lupa.png");
            // On the collection day only worker 105's block appears, holding the 16,50 as a
            // late-collected note.
            Assert.Equal(new[] { "Resumen total de Maria" }, telefono.Textos().Where(t => t.StartsWith("Resumen total de")));
            Assert.Equal("16,50€", Tras("Alb. pdte. cobrados:").Single());
        }
    }
}
