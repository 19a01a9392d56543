// Stand-in for the app's REST server (stubs/Server): pending delivery notes, GET and PATCH
// WAPPPendientes (the pending notes page: list and collect). A pending note is a ticket's sale or return lines
// in the movements table (Datos.Stocks, Datos.Ventas.cs) that are not collected (IdEstadoAlbaran other than 1).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearPendientes(WebApplication app)
        {
            // GET WAPPPendientes → every pending line; ?idcliente=&_tipo=1 → that client's.
            // WAPPPendientesModel[], first registered first; 200 (an empty array when there are none).
            app.MapGet(PrefijoApi + "/WAPPPendientes", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string idCliente = Consulta(ctx.Request, "idcliente");
                lock (datos.Bloqueo)
                {
                    var lineas = datos.Stocks.Where(s => s.IdCliente != null && s.Ticket != null && s.IdEstadoAlbaran != 1 &&
                                                         (idCliente == null || s.IdCliente.ToString() == idCliente))
                        .OrderBy(s => s.FechaAlta).ThenBy(s => s.Id)
                        .Select(s => new
                        {
                            Cliente = datos.ClientePorId(s.IdCliente.Value)?.Nombre,
                            s.Id,
                            s.Fecha,
                            s.IdCliente,
                            s.IdFlujo,
                            datos.AccionPorId(s.IdAccion, s.IdTrabajadorDescarga)?.Descripcion,
                            Producto = datos.ProductoPorId(s.IdProducto)?.Nombre,
                            s.IdEstadoAlbaran,
                            s.FechaCobro,
                            s.IdTrabajadorDescarga,
                            Empleado = datos.Usuarios.FirstOrDefault(u => u.IdTrabajador == s.IdTrabajadorDescarga)?.Nombre,
                            s.Cantidad,
                            s.PrecioCompraUnidad,
                            s.TotalLinea,
                            s.Ticket,
                            s.FechaMovil,
                            s.IdAccion,
                        }).ToList();
                    return Json(lineas);
                }
            });

            // PATCH WAPPPendientes?ticket=&idempleado=&fecha=MM-dd-yyyy&idcliente= → the ticket's pending lines of
            // that client are collected by that employee on that day (IdEstadoAlbaran 1); 200, 404 when it has none.
            app.MapMethods(PrefijoApi + "/WAPPPendientes", new[] { "PATCH" }, (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string ticket = Consulta(ctx.Request, "ticket");
                var dia = FechaConsulta(ctx.Request, "fecha");
                if (!int.TryParse(Consulta(ctx.Request, "idempleado"), out int idEmpleado) ||
                    !int.TryParse(Consulta(ctx.Request, "idcliente"), out int idCliente) || dia == null)
                    return NoEncontrado();
                lock (datos.Bloqueo)
                {
                    var lineas = datos.LineasDeTicket(ticket, idCliente).Where(s => s.IdEstadoAlbaran != 1).ToList();
                    if (lineas.Count == 0) return NoEncontrado();
                    foreach (var s in lineas)
                    {
                        s.IdEstadoAlbaran = 1;
                        s.CobradoEmpleado = true;
                        s.IdEmpleadoCobro = idEmpleado;
                        s.FechaCobro = Dia(dia.Value);
                        s.FechaCobroEmpleado = Dia(dia.Value);
                    }
                    return Json(lineas.Count);
                }
            });
        }
    }
}
