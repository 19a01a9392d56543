// Stand-in for the app's REST server (stubs/Server): expenses, GET / POST / DELETE Gastos
// (the expenses page: list, add, delete). The data is Datos.TiposGasto and Datos.Gastos.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearGastos(WebApplication app)
        {
            // GET Gastos?IdEmpleado=&fecha=MM-dd-yyyy → {gastos, tipos}: that employee's expenses of that day
            // (with the type, employee and vehicle names) and every expense type; 404 for a missing key or a bad date.
            app.MapGet(PrefijoApi + "/Gastos", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var dia = FechaConsulta(ctx.Request, "fecha");
                if (!int.TryParse(Consulta(ctx.Request, "IdEmpleado"), out int idEmpleado) || dia == null)
                    return NoEncontrado();
                lock (datos.Bloqueo)
                {
                    var empleado = datos.Usuarios.FirstOrDefault(u => u.IdTrabajador == idEmpleado);
                    var gastos = datos.Gastos.Where(g => g.IdEmpleado == idEmpleado && g.Fecha.Date == dia).Select(g => new
                    {
                        Gasto = datos.TiposGasto.FirstOrDefault(t => t.Id == g.IdTipoGasto)?.Nombre,
                        empleado?.Nombre,
                        empleado?.Apellidos,
                        g.Id,
                        g.IdTipoGasto,
                        g.Precio,
                        Fecha = Dia(g.Fecha),
                        g.IdEmpleado,
                        g.Observaciones,
                        g.IdVehiculo,
                        g.Kilometros,
                        g.FechaAlta,
                        Vehiculo = datos.Almacenes.FirstOrDefault(a => a.Id == g.IdVehiculo)?.Nombre,
                    }).ToList();
                    return Json(new { gastos, tipos = datos.TiposGasto });
                }
            });

            // POST Gastos GastosModel → stored with a new Id; 200. 409 with a message for an unknown type,
            // 404 for an unknown vehicle (IdVehiculo that is no warehouse).
            app.MapPost(PrefijoApi + "/Gastos", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var gasto = await LeerCuerpo<Gasto>(ctx.Request);
                lock (datos.Bloqueo)
                {
                    if (gasto == null || !datos.TiposGasto.Any(t => t.Id == gasto.IdTipoGasto))
                        return Texto("Tipo de gasto no válido", 409);
                    if (gasto.IdVehiculo != null && !datos.Almacenes.Any(a => a.Id == gasto.IdVehiculo))
                        return NoEncontrado();
                    gasto.Id = datos.Gastos.Select(g => g.Id).DefaultIfEmpty(0).Max() + 1;
                    datos.Gastos.Add(gasto);
                    return Json(gasto);
                }
            });

            // DELETE Gastos?id= → removes that expense; 200, 404 when there is none with that id.
            app.MapDelete(PrefijoApi + "/Gastos", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "id"), out int id);
                lock (datos.Bloqueo)
                    return datos.Gastos.RemoveAll(g => g.Id == id) == 0 ? NoEncontrado() : Json(id);
            });
        }

        /// <summary>Local midnight of that day with the server's offset, as the app reads a day (see FechaTrabajoConverter).</summary>
        private static DateTimeOffset Dia(DateTime dia) => new DateTimeOffset(DateTime.SpecifyKind(dia.Date, DateTimeKind.Local));
    }
}
