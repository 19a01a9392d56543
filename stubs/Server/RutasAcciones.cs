// Stand-in for the app's REST server (stubs/Server): worker actions, goods receipts and transfers on the stock
// movements (the actions list the worker picks from, the receipt and transfer pages' data): Stocks/GetEntrada,
// and the GET Stocks branches (in RutasStocks.cs) the lots of a product in a warehouse and the transfers of a
// day. Receipts and transfers are stored and deleted by POST and DELETE Stocks (RutasStocks.cs).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearAcciones(WebApplication app)
        {
            // The active actions of the worker ?id= → AccionesTrabajadorModel[]; 404 when he has none.
            app.MapGet(PrefijoApi + "/wappaccionestrabajador", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "id"), out int idTrabajador);
                lock (datos.Bloqueo)
                {
                    var acciones = datos.Acciones.Where(a => a.IdTrabajador == idTrabajador && a.Activo && a.ActivoAccionTrabajador).ToList();
                    return acciones.Count == 0 ? NoEncontrado() : Json(acciones);
                }
            });

            // What a receipt is made of → {almacenes (the token's user's), productos (active), proveedores}; 404 when
            // there is no warehouse.
            app.MapGet(PrefijoApi + "/Stocks/GetEntrada", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                lock (datos.Bloqueo)
                {
                    if (datos.Almacenes.Count == 0) return NoEncontrado();
                    return Json(new { almacenes = AlmacenesDe(datos, usuario), productos = datos.Productos.Where(p => p.Activo), proveedores = datos.Proveedores });
                }
            });
        }

        /// <summary>GET Stocks?idalmacen=&amp;idproducto=: the lots of a product with units in a warehouse → WStockOrigenTrazabilidadDisponibilidad[]; 404 when none.</summary>
        private static IResult LotesDeAlmacen(Datos datos, string almacen, string producto)
        {
            int.TryParse(almacen, out int idAlmacen);
            int.TryParse(producto, out int idProducto);
            var lotes = datos.Lotes(idAlmacen, idProducto).Where(l => l.Value > 0).Select(l => new
            {
                IdStockOrigen = datos.Stocks.First(s => s.IdAlmacen == idAlmacen && s.IdProducto == idProducto && (s.Trazabilidad ?? "") == l.Key).Id,
                IdProducto = idProducto,
                Producto = datos.ProductoPorId(idProducto)?.Nombre,
                Trazabilidad = l.Key,
                IdAlmacen = idAlmacen,
                almacen = NombreAlmacen(datos, idAlmacen),
                CantidadDisponible = l.Value,
            }).ToList();
            return lotes.Count == 0 ? NoEncontrado() : Json(lotes);
        }

        /// <summary>
        /// GET Stocks?fecha=&amp;idEmpleado= or idTrabajador=, no tipo: a worker's transfers (flow 3 rows without a
        /// client) of a day (MM-dd-yyyy) with what of each is unused, the active products and the user's warehouses →
        /// TraspasosDatosModel; 200 also when there is no transfer yet.
        /// </summary>
        private static IResult TraspasosDelDia(Datos datos, Usuario usuario, DateTime? dia, string empleado)
        {
            int.TryParse(empleado, out int idEmpleado);
            var traspasos = datos.Stocks
                .Where(s => s.IdFlujo == 3 && s.IdCliente == null && s.IdTrabajadorDescarga == idEmpleado && s.Fecha.Date == dia)
                .Select(s => (fila: s, disponible: datos.Disponible(s)))
                .Select(t => new
                {
                    t.fila.Id, t.fila.Fecha, t.fila.IdProducto, t.fila.IdAccion, t.fila.IdAlmacen, t.fila.IdAlmacenOrigen, t.fila.IdTrabajadorDescarga, t.fila.Cantidad,
                    Producto = datos.ProductoPorId(t.fila.IdProducto)?.Nombre,
                    Descripcion = datos.AccionPorId(t.fila.IdAccion, idEmpleado)?.Descripcion,
                    almacen = NombreAlmacen(datos, t.fila.IdAlmacen),
                    AlmacenOrigen = NombreAlmacen(datos, t.fila.IdAlmacenOrigen),
                    CantidadUsada = t.fila.Cantidad - t.disponible,
                    CantidadDisponible = t.disponible,
                }).ToList();
            return Json(new { productos = datos.Productos.Where(p => p.Activo), traspasos, almacenes = AlmacenesDe(datos, usuario) });
        }

        private static string NombreAlmacen(Datos datos, int? id) => datos.Almacenes.FirstOrDefault(a => a.Id == id)?.Nombre;
    }
}
