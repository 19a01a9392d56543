// Stand-in for the app's REST server (stubs/Server): orders on ClientesPedido (told apart by their query
// keys) and POST AppRegistrosNotificaciones, the notification sent after an order (the order pages: take, list,
// assign and serve orders). The orders are Datos.Pedidos (Datos.Pedidos.cs); serving one makes a delivery note on the
// stock movements table (Datos.Ventas.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        /// <summary>The sale action the delivery note of a served order is made with (the answer's IdAccion).</summary>
        private const int IdAccionVenta = 3;

        private static void MapearPedidos(WebApplication app)
        {
            // estado=True|False: the workers not blocked | blocked → UsuariosInternosCortoModel[]; 404 when none.
            // idcliente: the order page's data → {Cliente, clientesProductos (what he buys, at his prices), empleados
            // (the workers not blocked)}; 404 for an unknown client.
            // No key: the pending orders → [{pedido, pedidoDesglose}]; 404 when none.
            app.MapGet(PrefijoApi + "/ClientesPedido", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string estado = Consulta(ctx.Request, "estado"), idcliente = Consulta(ctx.Request, "idcliente");
                lock (datos.Bloqueo)
                {
                    if (estado != null)
                    {
                        if (!bool.TryParse(estado, out bool activos)) return Texto("estado no válido", 400);
                        var empleados = datos.Empleados(activos);
                        return empleados.Count == 0 ? NoEncontrado() : Json(empleados);
                    }
                    if (idcliente != null)
                    {
                        var cliente = int.TryParse(idcliente, out int id) ? datos.ClientePorId(id) : null;
                        if (cliente == null) return NoEncontrado();
                        return Json(new { Cliente = datos.ParaApp(cliente), clientesProductos = datos.ProductosDeCliente(cliente), empleados = datos.Empleados(true) });
                    }
                    var pendientes = datos.Pedidos.Where(p => !p.Servido).Select(datos.ParaApp).ToList();
                    return pendientes.Count == 0 ? NoEncontrado() : Json(pendientes);
                }
            });

            // Stores the order (new Id, pending, ordered by the token's worker) and its lines → 200 with it;
            // 404 for an unknown client; 409 (text) for a line of a product the client does not buy or of no units.
            app.MapPost(PrefijoApi + "/ClientesPedido", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<PedidoConDesglose>(ctx.Request);
                if (cuerpo?.pedido == null) return Texto("Pedido no válido", 400);
                lock (datos.Bloqueo)
                {
                    var cliente = datos.ClientePorId(cuerpo.pedido.IdCliente);
                    if (cliente == null) return NoEncontrado();
                    var lineas = cuerpo.pedidoDesglose ?? new List<PedidoDesglose>();
                    var productos = datos.ProductosDeCliente(cliente);
                    foreach (var l in lineas)
                    {
                        var producto = productos.FirstOrDefault(p => p.IdProducto == l.IdProducto);
                        if (producto == null) return Texto("El cliente no compra el producto " + (l.Nombre ?? l.IdProducto?.ToString()), 409);
                        if (!(l.Cantidad > 0)) return Texto("Cantidad no válida de " + producto.Producto, 409);
                    }
                    var pedido = cuerpo.pedido;
                    pedido.Id = datos.Pedidos.Select(p => p.Id).DefaultIfEmpty(0).Max() + 1;
                    pedido.IdEmpleadoPedido = usuario.IdTrabajador;
                    pedido.Servido = false;
                    pedido.FechaServido = null;
                    pedido.IdEmpleadoServido = null;
                    datos.Pedidos.Add(pedido);
                    int idLinea = datos.PedidosDesglose.Select(l => l.Id).DefaultIfEmpty(0).Max();
                    foreach (var l in lineas)
                    {
                        l.Id = ++idLinea;
                        l.IdClientePedido = pedido.Id;
                        datos.PedidosDesglose.Add(l);
                    }
                    return Json(datos.ParaApp(pedido));
                }
            });

            // With tipo: serve a pending order → {IdCliente, IdAccion, Ticket}. tipo 1 marks it done; tipo 0 also
            // makes its delivery note: one sale line per order line out of idalmacen, at the client's prices, paid as
            // he usually pays, on a new ticket. 404 unknown or served order; 403 no lines, a product he does not buy
            // or no stock (nothing stored); 402 over his credit.
            // idempleado + idpedido only: assign a pending order to a worker → 200; 404 unknown or served
            // order; 409 (text) unknown or blocked worker.
            app.MapMethods(PrefijoApi + "/ClientesPedido", new[] { "PATCH" }, (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var req = ctx.Request;
                string tipo = Consulta(req, "tipo");
                if (!int.TryParse(Consulta(req, "idpedido"), out int idPedido) || !int.TryParse(Consulta(req, "idempleado"), out int idEmpleado) ||
                    (tipo != null && tipo != "0" && tipo != "1"))
                    return Texto("idpedido, idempleado o tipo no válidos", 400);
                lock (datos.Bloqueo)
                {
                    var pedido = datos.PedidoPendiente(idPedido);
                    if (pedido == null) return NoEncontrado();
                    if (tipo == null)
                    {
                        if (datos.Trabajador(idEmpleado) == null) return Texto("Trabajador no encontrado", 409);
                        pedido.IdEmpleadoAsignado = idEmpleado;
                        return Json(datos.ParaApp(pedido));
                    }
                    string ticket = null;
                    if (tipo == "0")
                    {
                        int estado = Albaranar(req, datos, pedido, usuario, out ticket);
                        if (estado != 200) return Texto(estado == 403 ? "No hay stock disponible" : "No se ha podido generar el albarán", estado);
                    }
                    pedido.Servido = true;
                    pedido.FechaServido = FechaDeConsulta(Consulta(req, "fechatrabajo"), "dd/MM/yyyy") ?? DateTime.Today;
                    pedido.IdEmpleadoServido = idEmpleado;
                    pedido.HoraServido = (FechaDeConsulta(Consulta(req, "fechamovil"), "dd/MM/yyyy HH:mm") ?? DateTime.Now).TimeOfDay;
                    return Json(new { pedido.IdCliente, IdAccion = tipo == "0" ? IdAccionVenta : 0, Ticket = ticket });
                }
            });

            // Stores a notification sent by the token's user → 200 with it; 400 for a body without a title.
            app.MapPost(PrefijoApi + "/AppRegistrosNotificaciones", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<Notificacion>(ctx.Request);
                if (string.IsNullOrEmpty(cuerpo?.sender)) return Texto("Notificación no válida", 400);
                lock (datos.Bloqueo)
                {
                    cuerpo.Id = datos.Notificaciones.Select(n => n.Id).DefaultIfEmpty(0).Max() + 1;
                    cuerpo.IdUsuario = usuario.Id;
                    datos.Notificaciones.Add(cuerpo);
                    return Json(cuerpo);
                }
            });
        }

        /// <summary>
        /// The delivery note of an order (served with tipo 0): its sale lines, paid as the client usually pays, are stored on a
        /// new ticket, all or none. 200 and the ticket; 403 when the order has no lines, a product the client does not
        /// buy or the warehouse lacks the units; else the failing check of <see cref="Datos.ComprobarMovimiento"/>
        /// (402 over credit).
        /// </summary>
        private static int Albaranar(HttpRequest req, Datos datos, PedidoCliente pedido, Usuario usuario, out string ticket)
        {
            ticket = null;
            var cliente = datos.ClientePorId(pedido.IdCliente);
            var lineas = datos.LineasDePedido(pedido.Id);
            if (cliente == null || lineas.Count == 0) return 403;
            var compra = datos.ProductosDeCliente(cliente);
            var hechas = new List<Stock>();
            foreach (var l in lineas)
            {
                int estado = 403;
                if (compra.Any(p => p.IdProducto == l.IdProducto))
                {
                    var fila = LineaDeAlbaran(req, datos, cliente, l.IdProducto.Value, l.Cantidad ?? 0, IdAccionVenta,
                        cliente.IdEstadoAlbaran == 0 ? 3 : cliente.IdEstadoAlbaran, usuario);
                    estado = datos.ComprobarMovimiento(fila);
                    if (estado == 200) hechas.Add(datos.Registrar(fila));
                }
                if (estado != 200)
                {
                    datos.Stocks.RemoveAll(hechas.Contains);
                    return estado == 404 ? 403 : estado;
                }
            }
            ticket = datos.NuevoTicket();
            foreach (var fila in hechas) fila.Ticket = ticket;
            return 200;
        }

        /// <summary>
        /// A sale line the server makes (an order served with tipo 0, a predefined order sold): <paramref name="cantidad"/> of a product at the client's price,
        /// out of the request's idalmacen, by its idempleado, dated by its fechatrabajo and fechamovil, at its latitud and
        /// longitud; paid as <paramref name="estado"/> (1 COBRADO: collected by <paramref name="cobrador"/>). No ticket.
        /// </summary>
        private static Stock LineaDeAlbaran(HttpRequest req, Datos datos, Cliente cliente, int idProducto, int cantidad, int idAccion, int estado, Usuario cobrador)
        {
            int.TryParse(Consulta(req, "idempleado"), out int idEmpleado);
            int.TryParse(Consulta(req, "idalmacen"), out int idAlmacen);
            DateTimeOffset ahora = FechaDeConsulta(Consulta(req, "fechamovil"), "dd/MM/yyyy HH:mm") ?? DateTime.Now;
            var fila = Datos.LineaDeVenta(datos.PrecioDe(cliente, datos.ProductoPorId(idProducto)), cantidad);
            fila.IdFlujo = datos.AccionPorId(idAccion, idEmpleado)?.IdFlujo ?? 2;
            fila.IdAccion = idAccion;
            fila.IdAlmacenOrigen = idAlmacen;
            fila.IdEstadoAlbaran = estado;
            fila.IdEmpleadoCobro = estado == 1 ? cobrador.Id : (int?)null;
            fila.FechaCobro = estado == 1 ? ahora : (DateTimeOffset?)null;
            fila.IdTrabajadorDescarga = idEmpleado;
            fila.Fecha = FechaDeConsulta(Consulta(req, "fechatrabajo"), "dd/MM/yyyy") ?? DateTime.Today;
            fila.FechaMovil = ahora;
            fila.FechaAlta = DateTimeOffset.Now;
            fila.Latitud = Consulta(req, "latitud");
            fila.Longitud = Consulta(req, "longitud");
            return fila;
        }
    }
}
