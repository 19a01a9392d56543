// Stand-in for the app's REST server (stubs/Server): the working day of a user, PATCH UsuariosInternos
// (the day and vehicle the user picks).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearUsuarios(WebApplication app)
        {
            // PATCH UsuariosInternos {"fecha","almacen"} (Bearer) → the token's user works that day with that
            // warehouse (by name); 200, 404 for a warehouse or date the server doesn't know, 401 for a bad token.
            app.MapMethods(PrefijoApi + "/UsuariosInternos", new[] { "PATCH" }, async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<JObject>(ctx.Request);
                string nombre = cuerpo?.GetValue("almacen", StringComparison.OrdinalIgnoreCase)?.ToString();
                string fecha = cuerpo?.GetValue("fecha", StringComparison.OrdinalIgnoreCase)?.ToString();
                if (!DateTime.TryParse(fecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia))
                    return NoEncontrado();
                lock (datos.Bloqueo)
                {
                    var almacen = datos.Almacenes.FirstOrDefault(a => string.Equals(a.Nombre, nombre, StringComparison.OrdinalIgnoreCase));
                    if (almacen == null) return NoEncontrado();
                    usuario.FechaTrabajo = dia.Date;
                    usuario.Almacen = almacen.Nombre;
                    usuario.IdAlmacen = almacen.Id;
                    return Json(new { fecha = usuario.FechaTrabajo, almacen = usuario.Almacen });
                }
            });
        }
    }
}
