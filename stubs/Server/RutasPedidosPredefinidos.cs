// Stand-in for the app's REST server (stubs/Server): a client's predefined orders (list them, and sell one as
// lines of a ticket), the client page's predefined order. They work on Datos.PedidosPredefinidos and Datos.Stocks.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearPedidosPredefinidos(WebApplication app)
        {
            const string ruta = PrefijoApi + "/ClientesPedido/clientesProductosPredefinido";

            // ?idCliente= → [{"Id","descripcion"}] of the client's predefined orders; 404 when he has none.
            app.MapGet(ruta, (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "idCliente"), out int idCliente);
                lock (datos.Bloqueo)
                {
                    var pedidos = datos.PedidosPredefinidos.Where(p => p.IdCliente == idCliente).Select(p => new { p.Id, descripcion = p.Descripcion }).ToList();
                    return pedidos.Count == 0 ? NoEncontrado() : Json(pedidos);
                }
            });

            // PATCH with 11 keys → the order's products sold at the client's prices out of idalmacen as lines of
            // ticket (a new one for "0") → {IdCliente, IdAccion, Ticket}; 404 unknown order; 403 a product lacks stock
            // (the whole ticket is deleted, as the app announces); 402 over the client's credit; 409 ticket invoiced.
            app.MapMethods(ruta, new[] { "PATCH" }, (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var req = ctx.Request;
                int Entero(string clave) => int.TryParse(Consulta(req, clave), out int n) ? n : 0;
                int idCliente = Entero("idCliente"), idAccion = Entero("idaccion"), estado = Entero("idestadoalbaran");
                string ticket = Consulta(req, "ticket");
                lock (datos.Bloqueo)
                {
                    var pedido = datos.PedidosPredefinidos.FirstOrDefault(p => p.Id == Entero("idClienteProductoCabecera") && p.IdCliente == idCliente);
                    var cliente = datos.ClientePorId(idCliente);
                    if (pedido == null || cliente == null) return NoEncontrado();
                    if (string.IsNullOrEmpty(ticket) || ticket == "0") ticket = datos.NuevoTicket();
                    var lineas = pedido.Lineas.Select(l =>
                    {
                        var fila = LineaDeAlbaran(req, datos, cliente, l.IdProducto, l.Cantidad, idAccion, estado, usuario);
                        fila.Ticket = ticket;
                        return fila;
                    }).ToList();
                    var estados = lineas.Select(datos.ComprobarMovimiento).ToList();
                    if (estados.Contains(404))
                    {
                        datos.Stocks.RemoveAll(s => s.Ticket == ticket && !s.Facturado);
                        return Texto("No hay stock disponible", 403);
                    }
                    if (estados.Any(e => e != 200)) return Texto("", estados.First(e => e != 200));
                    lineas.ForEach(l => datos.Registrar(l));
                    return Json(new { IdCliente = idCliente, IdAccion = idAccion, Ticket = ticket });
                }
            });
        }

        /// <summary>A date of a query in the device's format (dd/MM/yyyy with /, - or . between the parts); null when it is not one.</summary>
        private static DateTime? FechaDeConsulta(string valor, string formato)
        {
            string texto = (valor ?? "").Replace('-', '/').Replace('.', '/');
            return DateTime.TryParseExact(texto, formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : null;
        }
    }
}
