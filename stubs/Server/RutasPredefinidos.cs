// Stand-in for the app's REST server (stubs/Server): the predefined quantities, GET
// ClientesPedido/wappProductoPredefinidosCantidadesGrupos and GET ClientesPedido/wappClientesProductosPredefinido
// (the predefined consultation pages, by product and by client, and their printout). Both read the clients' predefined
// orders, Datos.PedidosPredefinidos (Datos.Ventas.cs): the order's Descripcion is the type ("Lunes"), each line a product and quantity.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearPredefinidos(WebApplication app)
        {
            // Every line of every predefined order of a known client and product → {"predefinidosClientes":
            // [{Tipo, Producto, Cantidad, Nombre (the client)}]}; 200 (an empty list when there are none).
            app.MapGet(PrefijoApi + "/ClientesPedido/wappClientesProductosPredefinido", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                lock (datos.Bloqueo)
                    return Json(new { predefinidosClientes = LineasPredefinidas(datos) });
            });

            // The same lines with the quantities summed per type and product → {"predefinidos":[{Tipo, Producto,
            // Cantidad}]}; 200.
            app.MapGet(PrefijoApi + "/ClientesPedido/wappProductoPredefinidosCantidadesGrupos", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                lock (datos.Bloqueo)
                {
                    var predefinidos = LineasPredefinidas(datos).GroupBy(l => (l.Tipo, l.Producto))
                        .Select(g => new { g.Key.Tipo, g.Key.Producto, Cantidad = g.Sum(l => l.Cantidad) }).ToList();
                    return Json(new { predefinidos });
                }
            });
        }

        private record LineaPredefinidaCliente(string Tipo, string Producto, int Cantidad, string Nombre);

        /// <summary>The lines of the predefined orders, with the order's type, the product's and the client's names.</summary>
        private static List<LineaPredefinidaCliente> LineasPredefinidas(Datos datos) =>
            (from pedido in datos.PedidosPredefinidos
             let cliente = datos.ClientePorId(pedido.IdCliente)
             where cliente != null
             from linea in pedido.Lineas
             let producto = datos.ProductoPorId(linea.IdProducto)
             where producto != null
             select new LineaPredefinidaCliente(pedido.Descripcion, producto.Nombre, linea.Cantidad, cliente.Nombre)).ToList();
    }
}
