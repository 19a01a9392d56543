// Stand-in for the app's REST server (stubs/Server): the consultations (what the consultation menu's
// pages show): sales of a day, current stock, summaries. All are computed from the stock
// movements table (Datos.Stocks, Datos.Ventas.cs): a sale line is a row with a client and a ticket, a return line one
// of IdAccion 6 (the app opens those tickets on the return page).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearConsultas(WebApplication app)
        {
            // GET Stocks?fecha=MM-dd-yyyy&idEmpleado=&tipo= → WAPPVentasTicketModel[]: the sale and return lines of
            // that day (their Fecha), tipo 0 those of the employee (IdTrabajadorDescarga), tipo 1 those of every
            // employee; first registered first; 404 for a bad date or tipo. GET Stocks serves other queries too, told
            // apart by their keys, so this one is answered by a middleware when all three keys are there and every
            // other GET Stocks goes on to its own route.
            app.Use(async (ctx, siguiente) =>
            {
                var req = ctx.Request;
                if (!HttpMethods.IsGet(req.Method) || !req.Path.Equals(PrefijoApi + "/Stocks", StringComparison.OrdinalIgnoreCase) ||
                    Consulta(req, "fecha") == null || Consulta(req, "idEmpleado") == null || Consulta(req, "tipo") == null)
                {
                    await siguiente();
                    return;
                }
                await VentasDelDia(ctx).ExecuteAsync(ctx);
            });

            // GET WAPPAlmacenEstadoActual → {almacenes: one row per warehouse and product with its current stock,
            // productos: each product's stock in all warehouses}.
            app.MapGet(PrefijoApi + "/WAPPAlmacenEstadoActual", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                lock (datos.Bloqueo)
                {
                    var almacenes = datos.Almacenes.SelectMany(a => datos.Productos.Select(p => new
                    {
                        StockActual = datos.Existencias(a.Id, p.Id), Almacen = a.Nombre, TipoAlmacen = a.Tipo, Producto = p.Nombre,
                        a.Activo, a.Id, IdProducto = p.Id, IdAlmacen = a.Id,
                    })).ToList();
                    var productos = datos.Productos.Select(p => new
                    {
                        p.Activo, p.Id, p.Nombre, StockActual = almacenes.Where(f => f.IdProducto == p.Id).Sum(f => f.StockActual),
                    });
                    return Json(new { almacenes, productos });
                }
            });

            // GET WAPPResumen?fecha= → the summary of every worker that day; &idEmpleado= → only that
            // worker's (404 for an unknown one). 404 for a bad date.
            app.MapGet(PrefijoApi + "/WAPPResumen", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                if (!(FechaConsulta(ctx.Request, "fecha") is DateTime dia)) return NoEncontrado();
                string idEmpleado = Consulta(ctx.Request, "idEmpleado");
                lock (datos.Bloqueo)
                {
                    var trabajadores = datos.Usuarios.Where(u => idEmpleado == null || u.IdTrabajador.ToString() == idEmpleado).ToList();
                    if (trabajadores.Count == 0) return NoEncontrado();
                    return Json(trabajadores.Select(u => Resumen(datos, u, dia)).ToList());
                }
            });
        }

        private static IResult VentasDelDia(HttpContext ctx)
        {
            if (!Autenticar(ctx, out _, out var error)) return error;
            var datos = DatosDe(ctx);
            string tipo = Consulta(ctx.Request, "tipo");
            if (!(FechaConsulta(ctx.Request, "fecha") is DateTime dia) || (tipo != "0" && tipo != "1")) return NoEncontrado();
            string idEmpleado = Consulta(ctx.Request, "idEmpleado");
            lock (datos.Bloqueo)
            {
                return Json(LineasDeVenta(datos)
                    .Where(s => s.Fecha.Date == dia && (tipo == "1" || s.IdTrabajadorDescarga.ToString() == idEmpleado))
                    .OrderBy(s => s.FechaAlta).ThenBy(s => s.Id).Select(datos.VentaDe).ToList());
            }
        }

        /// <summary>The movements that are lines of a delivery note (sale or return): with a client and a ticket.</summary>
        private static IEnumerable<Stock> LineasDeVenta(Datos datos) =>
            datos.Stocks.Where(s => s.IdCliente != null && !string.IsNullOrEmpty(s.Ticket));

        /// <summary>
        /// A worker's summary of a day. The lines he sold that day (their Fecha) count, by their state now, as collected
        /// (IdEstadoAlbaran 1, collected when registered), vouchers (2) or pending (any other, or collected on a later
        /// day); lines of any day collected later and by him (IdEmpleadoCobro = IdTrabajador) on that day (FechaCobro)
        /// count as pending collected. Each total is kept apart for returns. Commission = units sold × the product's
        /// Comision. Expenses: his expenses of that day. No collected invoices are stored by this server.
        /// </summary>
        private static ResumenTrabajador Resumen(Datos datos, Usuario u, DateTime dia)
        {
            bool cobradaDespues(Stock s) => s.IdEstadoAlbaran == 1 && s.FechaCobro != null && s.FechaCobro.Value.Date > s.FechaAlta.Date;
            var lineas = LineasDeVenta(datos).ToList();
            var delDia = lineas.Where(s => s.IdTrabajadorDescarga == u.IdTrabajador && s.Fecha.Date == dia).ToList();
            var cobradasEseDia = lineas.Where(s => cobradaDespues(s) && s.IdEmpleadoCobro == u.IdTrabajador && s.FechaCobro.Value.Date == dia).ToList();
            decimal suma(IEnumerable<Stock> filas, bool devolucion, Func<Stock, bool> condicion) =>
                filas.Where(s => (s.IdAccion == 6) == devolucion && condicion(s)).Sum(s => s.TotalLinea);
            bool cobrada(Stock s) => s.IdEstadoAlbaran == 1 && !cobradaDespues(s);
            bool pendiente(Stock s) => !cobrada(s) && s.IdEstadoAlbaran != 2;
            return new ResumenTrabajador
            {
                fecha = dia, idTrabajador = u.IdTrabajador, nombre = u.Nombre,
                totalCobrados = suma(delDia, false, cobrada),
                totalPendientes = suma(delDia, false, pendiente),
                totalVales = suma(delDia, false, s => s.IdEstadoAlbaran == 2),
                totalPendientesCobrados = suma(cobradasEseDia, false, s => true),
                totalCobradosDevolucion = suma(delDia, true, cobrada),
                totalPendientesDevolucion = suma(delDia, true, pendiente),
                totalValesDevolucion = suma(delDia, true, s => s.IdEstadoAlbaran == 2),
                totalPendientesCobradosDevolucion = suma(cobradasEseDia, true, s => true),
                totalVentas = suma(delDia, false, s => true),
                totalComision = delDia.Where(s => s.IdAccion != 6).Sum(s => s.Cantidad * (decimal)(datos.ProductoPorId(s.IdProducto)?.Comision ?? 0)),
                totalGastos = datos.Gastos.Where(g => g.IdEmpleado == u.IdTrabajador && g.Fecha.Date == dia).Sum(g => (decimal)g.Precio),
            };
        }
    }

    /// <summary>A worker's summary of a day; keys as the app's ResumenConsultaModel (answers only).</summary>
    public class ResumenTrabajador
    {
        public DateTime fecha { get; set; }
        public int idTrabajador { get; set; }
        public string nombre { get; set; }
        public decimal totalGastos { get; set; }
        public decimal totalCobrados { get; set; }
        public decimal totalPendientes { get; set; }
        public decimal totalVales { get; set; }
        public decimal totalPendientesCobrados { get; set; }
        public decimal totalCobradosDevolucion { get; set; }
        public decimal totalPendientesDevolucion { get; set; }
        public decimal totalValesDevolucion { get; set; }
        public decimal totalPendientesCobradosDevolucion { get; set; }
        public decimal totalVentas { get; set; }
        public decimal totalComision { get; set; }
        public decimal totalFacturasCobradas { get; set; }
    }
}
