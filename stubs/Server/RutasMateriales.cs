// Stand-in for the app's REST server (stubs/Server): materials and their NFC tags
// (the materials pages and the NFC tag reading) on Datos.Materiales.cs. PATCH Materiales has no
// caller in the app and is not served.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearMateriales(WebApplication app)
        {
            // GET Materiales?id=N → {material (null for 0), tipos, proveedores}; 404 for an unknown material.
            // GET Materiales (no id) → every material as WAPPMaterialesModel[]; 404 when there are none.
            app.MapGet(PrefijoApi + "/Materiales", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                string id = Consulta(ctx.Request, "id");
                lock (datos.Bloqueo)
                {
                    if (id == null)
                        return datos.Materiales.Count == 0 ? NoEncontrado() : Json(datos.Materiales.Select(datos.MaterialParaApp).ToList());
                    if (!int.TryParse(id, out int idMaterial)) return NoEncontrado();
                    var material = datos.Materiales.FirstOrDefault(m => m.Id == idMaterial);
                    if (idMaterial != 0 && material == null) return NoEncontrado();
                    return Json(new
                    {
                        material = material == null ? null : datos.MaterialParaApp(material),
                        tipos = datos.TiposMaterial,
                        proveedores = datos.Proveedores,
                    });
                }
            });

            // POST Materiales (MaterialesModel) → stored with a new Id, and placed at IdClienteActual when it has one;
            // 404 for an unknown type, state, supplier or client or no serial number, 409 when a material of that type
            // already has that serial number.
            app.MapPost(PrefijoApi + "/Materiales", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                var material = await LeerCuerpo<Material>(ctx.Request);
                lock (datos.Bloqueo)
                {
                    if (material == null || string.IsNullOrWhiteSpace(material.NSerie)
                        || !datos.TiposMaterial.Any(t => t.Id == material.IdTipoMaterial)
                        || !datos.EstadosMaterial.Any(e => e.Id == material.IdEstadoMaterial)
                        || (material.IdProveedor != null && !datos.Proveedores.Any(p => p.Id == material.IdProveedor))
                        || (material.IdClienteActual != null && datos.ClientePorId(material.IdClienteActual.Value) == null))
                        return NoEncontrado();
                    if (datos.Materiales.Any(m => m.IdTipoMaterial == material.IdTipoMaterial && string.Equals(m.NSerie, material.NSerie.Trim(), StringComparison.OrdinalIgnoreCase)))
                        return Texto("Ya existe un material de ese tipo con el número de serie " + material.NSerie.Trim(), 409);
                    material.Id = datos.Materiales.Select(m => m.Id).DefaultIfEmpty(0).Max() + 1;
                    material.NSerie = material.NSerie.Trim();
                    datos.Materiales.Add(material);
                    if (material.IdClienteActual != null)
                        datos.Asignar(material, new ClienteMaterial
                        {
                            IdCliente = material.IdClienteActual.Value, FechaEntrega = material.FechaAlta ?? DateTime.Now,
                            IdEmpleadoEntrega = material.IdEmpleadoAlta ?? usuario.IdTrabajador,
                        });
                    return Json(material);
                }
            });

            // GET WAPPMateriales?idNFC&idempleado&latitud&longitud → the material whose tag holds idNFC (the last
            // registered with it); when it is placed at a client, the reading is a visit to him (Datos.Visitas, isNFC).
            // 404 when no material has that tag.
            app.MapGet(PrefijoApi + "/WAPPMateriales", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                string idNFC = Consulta(ctx.Request, "idNFC");
                lock (datos.Bloqueo)
                {
                    var material = datos.Materiales.LastOrDefault(m => !string.IsNullOrEmpty(idNFC) && m.IdNFC == idNFC);
                    if (material == null) return NoEncontrado();
                    var asignacion = datos.AsignacionDe(material.Id);
                    if (asignacion != null)
                        datos.RegistrarVisita(asignacion.IdCliente,
                            int.TryParse(Consulta(ctx.Request, "idempleado"), out int idEmpleado) ? idEmpleado : usuario.IdTrabajador,
                            Datos.Coordenada(Consulta(ctx.Request, "latitud")), Datos.Coordenada(Consulta(ctx.Request, "longitud")), isNFC: true);
                    return Json(datos.MaterialParaApp(material));
                }
            });

            // POST ClientesMateriales (ClientesMaterialModel) → the material is placed at the client (new row);
            // 404 for an unknown client or material, 409 when the material is already at a client.
            app.MapPost(PrefijoApi + "/ClientesMateriales", async (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                var asignacion = await LeerCuerpo<ClienteMaterial>(ctx.Request);
                lock (datos.Bloqueo)
                {
                    var material = asignacion == null ? null : datos.Materiales.FirstOrDefault(m => m.Id == asignacion.IdMaterial);
                    if (material == null || datos.ClientePorId(asignacion.IdCliente) == null) return NoEncontrado();
                    var actual = datos.AsignacionDe(material.Id);
                    if (actual != null)
                        return Texto("El material ya está en el cliente " + datos.ClientePorId(actual.IdCliente)?.Nombre, 409);
                    asignacion.FechaRetiro = null;
                    asignacion.IdEmpleadoRetira = null;
                    return Json(datos.Asignar(material, asignacion));
                }
            });

            // PATCH ClientesMateriales?Id&IdEmpleado&fecha=MM-dd-yyyy → the material leaves the client (the row gets
            // FechaRetiro and IdEmpleadoRetira); 404 for an unknown row or a bad date, 409 when it was already withdrawn.
            app.MapMethods(PrefijoApi + "/ClientesMateriales", new[] { "PATCH" }, (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out var usuario, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "Id"), out int id);
                if (!(FechaConsulta(ctx.Request, "fecha") is DateTime fecha))
                    return NoEncontrado();
                lock (datos.Bloqueo)
                {
                    var asignacion = datos.ClientesMateriales.FirstOrDefault(a => a.Id == id);
                    if (asignacion == null) return NoEncontrado();
                    if (asignacion.FechaRetiro != null) return Texto("El material ya fue retirado del cliente", 409);
                    asignacion.FechaRetiro = fecha;
                    asignacion.IdEmpleadoRetira = int.TryParse(Consulta(ctx.Request, "IdEmpleado"), out int idEmpleado) ? idEmpleado : usuario.IdTrabajador;
                    var material = datos.Materiales.FirstOrDefault(m => m.Id == asignacion.IdMaterial);
                    if (material != null) material.IdClienteActual = null;
                    return Json(asignacion);
                }
            });
        }
    }
}
