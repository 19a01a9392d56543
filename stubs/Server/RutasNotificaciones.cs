// Stand-in for the app's REST server (stubs/Server): push registrations, PUT AppRegistrosNotificaciones
// (the app registers the device after login). The stored list is Datos.RegistrosNotificaciones.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearNotificaciones(WebApplication app)
        {
            // PUT AppRegistrosNotificaciones (Bearer) → add, or update by IdDispositivo, the device's registration;
            // 200 with the stored registration (Id = server row id, IdUsuario = the token's user). 401 for an unknown token, 400 for a body that is not a registration.
            app.MapPut(PrefijoApi + "/AppRegistrosNotificaciones", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<RegistroNotificacion>(ctx.Request);
                if (cuerpo == null || string.IsNullOrEmpty(cuerpo.IdDispositivo))
                    return Texto("Registro no válido", 400);
                lock (datos.Bloqueo)
                {
                    var registro = datos.RegistrosNotificaciones.FirstOrDefault(r => r.IdDispositivo == cuerpo.IdDispositivo);
                    if (registro == null)
                    {
                        registro = new RegistroNotificacion
                        {
                            Id = datos.RegistrosNotificaciones.Select(r => r.Id).DefaultIfEmpty(0).Max() + 1,
                            IdDispositivo = cuerpo.IdDispositivo,
                        };
                        datos.RegistrosNotificaciones.Add(registro);
                    }
                    registro.IdUsuario = usuario.Id; // the token's user (the app sends the same id)
                    registro.TokenAndroid = cuerpo.TokenAndroid;
                    registro.Etiquetas = cuerpo.Etiquetas?.ToList() ?? new List<string>();
                    return Json(registro);
                }
            });
        }
    }
}
