// Stand-in for the app's REST server (stubs/Server): visits and routes — PATCH Clientes/{id},
// WAPPClientesvisitas, wappRutas/buscar, wapprutasresponsables/buscar, WAPPRutaClientes
// (the visits pages, a client's location and the routes map). The data is in Datos.Visitas.cs.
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
        private static void MapearVisitas(WebApplication app)
        {
            // PATCH Clientes/{id} {"Latitud","Longitud"} (either decimal separator) → stores the client's
            // position; 200, 404 for an unknown client, 400 for a position that is not two numbers.
            app.MapMethods(PrefijoApi + "/Clientes/{id:int}", new[] { "PATCH" }, async (HttpContext ctx, int id) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<JObject>(ctx.Request);
                var latitud = Datos.Coordenada(cuerpo?.GetValue("Latitud", StringComparison.OrdinalIgnoreCase)?.ToString());
                var longitud = Datos.Coordenada(cuerpo?.GetValue("Longitud", StringComparison.OrdinalIgnoreCase)?.ToString());
                lock (datos.Bloqueo)
                {
                    var cliente = datos.ClientePorId(id);
                    if (cliente == null) return NoEncontrado();
                    if (latitud == null || longitud == null) return Texto("Localización no válida", 400);
                    cliente.Latitud = Datos.ConComa(latitud);
                    cliente.Longitud = Datos.ConComa(longitud);
                    return Json(datos.ParaApp(cliente));
                }
            });

            // WAPPClientesvisitas, told apart by its query keys:
            // fecha=MM-dd-yyyy → the visits of that day, every employee (200, maybe []);
            // idcliente, idempleado, latitud, longitud → registers a visit now (404: unknown client or employee);
            // idcliente → the client's visits, newest first (404 when there are none: the app fails on []).
            app.MapGet(PrefijoApi + "/WAPPClientesvisitas", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var req = ctx.Request;
                string fecha = Consulta(req, "fecha");
                int.TryParse(Consulta(req, "idcliente"), out int idCliente);
                lock (datos.Bloqueo)
                {
                    if (fecha != null)
                    {
                        if (!(FechaConsulta(req, "fecha") is DateTime dia))
                            return Texto("Fecha no válida", 400);
                        return Json(datos.Visitas.Where(v => v.FechaVisita.LocalDateTime.Date == dia).OrderBy(v => v.FechaVisita).Select(datos.ParaApp));
                    }
                    if (Consulta(req, "idempleado") != null)
                    {
                        int.TryParse(Consulta(req, "idempleado"), out int idEmpleado);
                        var latitud = Datos.Coordenada(Consulta(req, "latitud"));
                        var longitud = Datos.Coordenada(Consulta(req, "longitud"));
                        if (datos.ClientePorId(idCliente) == null || datos.UsuarioPorTrabajador(idEmpleado) == null) return NoEncontrado();
                        if (latitud == null || longitud == null) return Texto("Localización no válida", 400);
                        return Json(datos.ParaApp(datos.RegistrarVisita(idCliente, idEmpleado, latitud, longitud)));
                    }
                    var visitas = datos.Visitas.Where(v => v.IdCliente == idCliente).OrderByDescending(v => v.FechaVisita).Select(datos.ParaApp).ToList();
                    return visitas.Count == 0 ? NoEncontrado() : Json(visitas);
                }
            });

            // POST wappRutas/buscar, body = a user's Id → that user's routes (RutasModel[]).
            MapearPorUsuario(app, "/wappRutas/buscar", (datos, usuario) => datos.Rutas.Where(r => r.IdTrabajador == usuario.IdTrabajador).Select(r => new
            {
                r.Id, r.Nombre, r.Activo, r.IdTrabajador,
                NombreEmpleado = usuario.Nombre, usuario.Apellidos, IdUsuarioInterno = usuario.Id,
            }));

            // POST wapprutasresponsables/buscar, body = a user's Id → the routes that user supervises (WAPPRutasResponsablesModel[]).
            MapearPorUsuario(app, "/wapprutasresponsables/buscar", (datos, usuario) => datos.RutasResponsables
                .Where(rr => rr.IdEmpleado == usuario.IdTrabajador)
                .Select(rr => (responsable: rr, ruta: datos.RutaPorId(rr.IdRuta))).Where(x => x.ruta != null)
                .Select(x => new
                {
                    x.responsable.Id, x.responsable.IdRuta, x.responsable.IdEmpleado, ActivoRutaResponsable = x.responsable.Activo,
                    x.responsable.DiaSemana, x.ruta.Nombre, x.ruta.IdTrabajador, ActivoRuta = x.ruta.Activo,
                    Trabajador = datos.UsuarioPorTrabajador(x.ruta.IdTrabajador)?.Nombre,
                }));

            // GET WAPPRutaClientes?idRuta= → the route's clients in their order (RutasClientesModel[]; [] for an unknown route).
            app.MapGet(PrefijoApi + "/WAPPRutaClientes", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "idRuta"), out int idRuta);
                lock (datos.Bloqueo)
                    return Json(datos.RutasClientes.Where(rc => rc.IdRuta == idRuta).OrderBy(rc => rc.Orden).Select(datos.ParaApp).ToList());
            });
        }

        /// <summary>A POST whose body is a user's Id (the app sends the bare number) → a JSON array of what that user has; [] for an unknown user.</summary>
        private static void MapearPorUsuario(WebApplication app, string ruta, Func<Datos, Usuario, object> respuesta)
        {
            app.MapPost(PrefijoApi + ruta, async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int idUsuario = await LeerCuerpo<int?>(ctx.Request) ?? 0;
                lock (datos.Bloqueo)
                {
                    var usuario = datos.UsuarioPorId(idUsuario);
                    return Json(usuario == null ? Array.Empty<object>() : respuesta(datos, usuario));
                }
            });
        }
    }
}
