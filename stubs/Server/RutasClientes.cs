// Stand-in for the app's REST server (stubs/Server): clients, GET wappclientes/buscar?name= (the client
// search of the clients page). The clients are Datos.Clientes (Datos.Ventas.cs).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearClientes(WebApplication app)
        {
            // The clients whose name holds the text (the app sends it without spaces; compared without spaces
            // and case; empty = all) → ClientesModel[]; 404 when none.
            app.MapGet(PrefijoApi + "/wappclientes/buscar", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string texto = SinEspacios(Consulta(ctx.Request, "name"));
                lock (datos.Bloqueo)
                {
                    var clientes = datos.Clientes.Where(c => SinEspacios(c.Nombre).Contains(texto, StringComparison.OrdinalIgnoreCase))
                        .Select(datos.ParaApp).ToList();
                    return clientes.Count == 0 ? NoEncontrado() : Json(clientes);
                }
            });
        }

        private static string SinEspacios(string texto) => (texto ?? "").Replace(" ", "");
    }
}
