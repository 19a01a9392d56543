// Stand-in for the app's REST server (stubs/Server): the Stocks routes of a sale (the client and return pages):
// a new ticket, store a movement (a return's units go back into the van), delete a line, delete a ticket,
// the sale page of a ticket, a client's last tickets, the return page of a ticket, a simplified invoice.
// They work on Datos.Stocks (Datos.Ventas.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearStocks(WebApplication app)
        {
            // A new ticket number as a JSON string.
            app.MapGet(PrefijoApi + "/Stocks/generarTicket", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                lock (datos.Bloqueo) return Json(datos.NuevoTicket());
            });

            // StockModel → stored with a new Id, 200 with an empty body; 404 no stock (or unknown product),
            // 402 over the client's credit, 409 "El albarán está facturado" (Datos.ComprobarMovimiento). A return line is
            // stored into the van it names (Datos.DevolverAlAlmacen).
            app.MapPost(PrefijoApi + "/Stocks", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var fila = await LeerCuerpo<Stock>(ctx.Request);
                if (fila == null || fila.Cantidad <= 0) return Texto("Movimiento no válido", 409);
                lock (datos.Bloqueo)
                {
                    Datos.DevolverAlAlmacen(fila);
                    int estado = datos.ComprobarMovimiento(fila);
                    if (estado == 409) return Texto("El albarán está facturado", 409);
                    if (estado != 200) return Texto("", estado);
                    datos.Registrar(fila);
                    return Texto("", 200);
                }
            });

            // DELETE Stocks?id= → the row removed (its units go back); 404 unknown, 409 invoiced or when the units it
            // put into a warehouse are no longer all there (used).
            app.MapDelete(PrefijoApi + "/Stocks", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "id"), out int id);
                lock (datos.Bloqueo)
                {
                    var fila = datos.Stocks.FirstOrDefault(s => s.Id == id);
                    if (fila == null) return NoEncontrado();
                    if (fila.Facturado) return Texto("El albarán está facturado", 409);
                    if (fila.IdAlmacen != null && datos.Disponible(fila) < fila.Cantidad) return Texto("Hay productos usados", 409);
                    datos.Stocks.Remove(fila);
                    return Texto("", 200);
                }
            });

            // DELETE Stocks/borrarTicket?Ticket= → every line of the ticket removed (none is fine); 409 invoiced.
            app.MapDelete(PrefijoApi + "/Stocks/borrarTicket", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string ticket = Consulta(ctx.Request, "Ticket");
                lock (datos.Bloqueo)
                {
                    if (datos.Stocks.Any(s => s.Ticket == ticket && s.Facturado)) return Texto("El albarán está facturado", 409);
                    datos.Stocks.RemoveAll(s => s.Ticket == ticket);
                    return Texto("", 200);
                }
            });

            // GET Stocks: told apart by the query keys (later calls add a branch here).
            app.MapGet(PrefijoApi + "/Stocks", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var q = ctx.Request.Query;
                int.TryParse(Consulta(ctx.Request, "IdCliente"), out int idCliente);
                lock (datos.Bloqueo)
                {
                    if (q.ContainsKey("Ticket") && q.ContainsKey("IdCliente")) return PaginaDeVenta(datos, Consulta(ctx.Request, "Ticket"), idCliente);
                    if (q.ContainsKey("IdCliente")) return UltimasVentas(datos, idCliente);
                    if (q.ContainsKey("idalmacen") && q.ContainsKey("idproducto")) return LotesDeAlmacen(datos, Consulta(ctx.Request, "idalmacen"), Consulta(ctx.Request, "idproducto"));
                    string empleado = Consulta(ctx.Request, "idEmpleado") ?? Consulta(ctx.Request, "idTrabajador");
                    if (q.ContainsKey("fecha") && empleado != null && !q.ContainsKey("tipo")) return TraspasosDelDia(datos, usuario, FechaConsulta(ctx.Request, "fecha"), empleado);
                    return NoEncontrado();
                }
            });

            // GET Stocks/devoluciones?Ticket=&IdCliente= → the return page of a ticket, in the sale page's shape: what the client
            // may return (his products at his prices) and the ticket's lines; 404 for an unknown client or a key missing.
            app.MapGet(PrefijoApi + "/Stocks/devoluciones", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string ticket = Consulta(ctx.Request, "Ticket");
                if (ticket == null || !int.TryParse(Consulta(ctx.Request, "IdCliente"), out int idCliente)) return NoEncontrado();
                lock (datos.Bloqueo) return PaginaDeVenta(datos, ticket, idCliente);
            });

            // FSDatosModel → the ticket invoiced → FacturaSimplificadaModel; 404 for a client not set for simplified
            // invoices, a ticket without lines or already invoiced.
            app.MapPost(PrefijoApi + "/Stocks/FacturaSimplificada", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<JObject>(ctx.Request);
                int idCliente = (int?)cuerpo?["idCliente"] ?? 0;
                string ticket = (string)cuerpo?["ticket"];
                lock (datos.Bloqueo)
                {
                    var cliente = datos.ClientePorId(idCliente);
                    var lineas = datos.LineasDeTicket(ticket, idCliente);
                    if (cliente?.EsFacturaSimplificada != true || lineas.Count == 0 || lineas.Any(s => s.Facturado)) return NoEncontrado();
                    return Json(Facturar(datos, cliente, lineas));
                }
            });
        }

        /// <summary>
        /// ClienteVentaConsultaModel — the client, what he may buy at his prices, the lines of the ticket ("0" = a
        /// new note, no lines) and the action of those lines; 404 for an unknown client.
        /// </summary>
        private static IResult PaginaDeVenta(Datos datos, string ticket, int idCliente)
        {
            var cliente = datos.ClientePorId(idCliente);
            if (cliente == null) return NoEncontrado();
            var lineas = ticket == "0" ? new List<Stock>() : datos.LineasDeTicket(ticket, idCliente);
            return Json(new
            {
                Ticket = ticket,
                cliente = datos.ParaApp(cliente),
                accion = lineas.Count == 0 ? null : datos.AccionPorId(lineas[0].IdAccion, lineas[0].IdTrabajadorDescarga),
                clientesProductos = datos.ProductosDeCliente(cliente),
                clientesVentas = lineas.Select(datos.VentaDe).ToList(),
            });
        }

        /// <summary>The lines of the client's last 10 tickets, newest ticket first; 404 when he has none.</summary>
        private static IResult UltimasVentas(Datos datos, int idCliente)
        {
            var tickets = datos.Stocks.Where(s => s.IdCliente == idCliente && s.Ticket != null).GroupBy(s => s.Ticket)
                .OrderByDescending(g => g.Max(s => s.FechaAlta)).Take(10).ToList();
            if (tickets.Count == 0) return NoEncontrado();
            return Json(tickets.SelectMany(g => g.OrderBy(s => s.FechaAlta).ThenBy(s => s.Id)).Select(datos.VentaDe).ToList());
        }

        /// <summary>
        /// Makes the simplified invoice of a ticket: one line per stock row (VAT and surcharge taken from its amounts),
        /// totals, the VAT summary per rate; the rows are marked invoiced (Facturado, IdFacturaDesglose).
        /// </summary>
        private static JObject Facturar(Datos datos, Cliente cliente, List<Stock> lineas)
        {
            var factura = new Factura
            {
                Id = datos.Facturas.Select(f => f.Id).DefaultIfEmpty(0).Max() + 1,
                FechaFactura = DateTime.Now, FechaVencimiento = DateTime.Now, IdCliente = cliente.Id, Nombre = cliente.Nombre,
                RazonSocial = cliente.RazonSocial, NIF = cliente.NIF, Direccion = cliente.Direccion, CP = cliente.CP,
                Poblacion = cliente.Poblacion, EsVeriFactu = false, TipoFactura = "F2",
            };
            factura.NumFactura = "FS" + DateTime.Now.Year + "-" + factura.Id.ToString("D5");
            int idDesglose = datos.FacturasDesglose.Select(d => d.Id).DefaultIfEmpty(0).Max();
            var desglose = new List<DesgloseFactura>();
            foreach (var s in lineas)
            {
                var producto = datos.ProductoPorId(s.IdProducto);
                decimal iva = datos.TiposIva.FirstOrDefault(t => t.Id == s.IdTipoIva)?.Porcentaje ?? 0;
                decimal baseImponible = Math.Round(s.TotalLineaSinRecargo / (1 + iva / 100), 2);
                var linea = new DesgloseFactura
                {
                    Id = ++idDesglose, IdFactura = factura.Id, Cantidad = s.Cantidad, Precio = s.PrecioCompraUnidad, BaseImponible = baseImponible,
                    Nombre = producto?.Nombre, Concepto = producto?.Concepto, ConceptoProducto = producto?.Concepto, CodigoArticulo = s.IdProducto.ToString(),
                    TotalIva = s.TotalLineaSinRecargo - baseImponible, RecargoEquivalencia = s.TotalLinea - s.TotalLineaSinRecargo,
                    TotalLinea = s.TotalLinea, Tipo = (int)iva, IdTipoIva = s.IdTipoIva, TipoRecargo = s.RecargoEquivalencia, IdDesglose = s.Id,
                };
                desglose.Add(linea);
                s.Facturado = true;
                s.IdFacturaDesglose = linea.Id;
            }
            factura.totalBaseImponible = desglose.Sum(d => d.BaseImponible);
            factura.TotalIva = desglose.Sum(d => d.TotalIva);
            factura.TotalRecargoEquivalencia = desglose.Sum(d => d.RecargoEquivalencia);
            factura.TotalLinea = desglose.Sum(d => d.TotalLinea);
            datos.Facturas.Add(factura);
            datos.FacturasDesglose.AddRange(desglose);
            var porTipo = desglose.GroupBy(d => d.Tipo).Select(g => new
            {
                TotalIva = g.Sum(d => d.TotalIva), TotalLinea = g.Sum(d => d.TotalLinea), TotalBaseImponible = g.Sum(d => d.BaseImponible),
                RecargoEquivalencia = g.Sum(d => d.RecargoEquivalencia), IdFactura = factura.Id, Tipo = g.Key, TipoRecargo = g.First().TipoRecargo,
            });
            return new JObject
            {
                ["factura"] = JObject.FromObject(factura),
                ["facturaDesglose"] = JArray.FromObject(desglose),
                ["facturaDesgloseIva"] = JArray.FromObject(porTipo),
            };
        }
    }
}
