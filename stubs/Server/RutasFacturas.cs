// Stand-in for the app's REST server (stubs/Server): invoices to collect, GET WAPPFacturasPendiente
// (the invoices page: list and collect). The data is Datos.FacturasPendientes.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearFacturas(WebApplication app)
        {
            // ?idempleado= → the invoices that employee has still to collect (WAPPFacturasPendientes[]).
            // ?idfactura=&idempleado=&fechaCobro=MM-dd-yyyy → that invoice is collected by him that day; 200, 404
            // when it is not one of his or is already collected.
            app.MapGet(PrefijoApi + "/WAPPFacturasPendiente", (HttpContext ctx) =>
            {
                if (!Autenticar(ctx, out _, out var error)) return error;
                var datos = DatosDe(ctx);
                int.TryParse(Consulta(ctx.Request, "idempleado"), out int idEmpleado);
                string idFactura = Consulta(ctx.Request, "idfactura");
                lock (datos.Bloqueo)
                {
                    var pendientes = datos.FacturasPendientes.Where(f => f.IdEmpleadoAsignadoCobro == idEmpleado && f.FechaCobro == null);
                    if (idFactura != null)
                    {
                        var factura = pendientes.FirstOrDefault(f => f.Id.ToString() == idFactura);
                        var dia = FechaConsulta(ctx.Request, "fechaCobro");
                        if (factura == null || dia == null) return NoEncontrado();
                        factura.FechaCobro = dia;
                        factura.IdEmpleadoCobro = idEmpleado;
                        return Json(factura.Id);
                    }
                    return Json(pendientes.Select(f => new
                    {
                        f.Id,
                        f.IdEmpleadoAsignadoCobro,
                        datos.ClientePorId(f.IdCliente)?.Nombre,
                        f.TotalLinea,
                        FechaFactura = Dia(f.FechaFactura),
                        f.NumFactura,
                        datos.ClientePorId(f.IdCliente)?.RazonSocial,
                    }).ToList());
                }
            });
        }
    }
}
