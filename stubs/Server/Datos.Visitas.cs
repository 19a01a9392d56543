// Stand-in for the app's REST server (stubs/Server): client visits and the sales routes, seeded from datos.json —
// the visits (the app registers new ones), the routes of each worker, the clients of each route in their order and who
// supervises which route. Clients are Datos.Clientes (Datos.Ventas.cs); employees are users by IdTrabajador.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    public partial class Datos
    {
        public List<Visita> Visitas { get; set; } = new List<Visita>();

        /// <summary>The routes; each belongs to one worker (IdTrabajador).</summary>
        public List<Ruta> Rutas { get; set; } = new List<Ruta>();

        /// <summary>The clients of each route with their place in it (Orden).</summary>
        public List<RutaCliente> RutasClientes { get; set; } = new List<RutaCliente>();

        /// <summary>Who supervises which route (IdEmpleado = the supervisor's IdTrabajador).</summary>
        public List<RutaResponsable> RutasResponsables { get; set; } = new List<RutaResponsable>();

        public Usuario UsuarioPorTrabajador(int idTrabajador) => Usuarios.FirstOrDefault(u => u.IdTrabajador == idTrabajador);

        public Ruta RutaPorId(int id) => Rutas.FirstOrDefault(r => r.Id == id);

        /// <summary>A stored visit as the app gets it (WAPPClientesVisitasModel): with the employee's and the client's names and the client's position.</summary>
        public object ParaApp(Visita v)
        {
            var cliente = ClientePorId(v.IdCliente);
            return new
            {
                v.Id, v.IdCliente, v.IdEmpleado, v.FechaVisita, v.isNFC, v.Latitud, v.Longitud,
                Empleado = UsuarioPorTrabajador(v.IdEmpleado)?.Nombre,
                Nombre = cliente?.Nombre,
                LatitudCliente = cliente?.Latitud,
                LongitudCliente = cliente?.Longitud,
            };
        }

        /// <summary>
        /// A client of a route as the app gets it (RutasClientesModel): coordinates as stored (decimal comma: the app
        /// reads them in the Spanish phone's culture), FechaVisita = the day of his last visit (local midnight, as
        /// FechaTrabajo), Pendientes = his delivery notes not collected, PedidosPendientes = his orders not served.
        /// </summary>
        public object ParaApp(RutaCliente rc)
        {
            var cliente = ClientePorId(rc.IdCliente);
            var ultima = Visitas.Where(v => v.IdCliente == rc.IdCliente).Select(v => (DateTimeOffset?)v.FechaVisita).Max();
            return new
            {
                rc.Id, rc.IdRuta, rc.IdCliente, rc.Orden,
                Nombre = cliente?.Nombre,
                Latitud = cliente?.Latitud,
                longitud = cliente?.Longitud,
                Ruta = RutaPorId(rc.IdRuta)?.Nombre,
                Zona = cliente?.Zona,
                FechaVisita = ultima == null ? null : (DateTimeOffset?)new DateTimeOffset(ultima.Value.LocalDateTime.Date),
                PedidosPendientes = Pedidos.Count(p => p.IdCliente == rc.IdCliente && !p.Servido),
                Pendientes = cliente == null ? 0 : ParaApp(cliente).CantidadPendiente,
                IdEstadoCliente = cliente?.IdEstado ?? 0,
            };
        }

        /// <summary>A coordinate written with either decimal separator ("40,41" or "40.41"), or null.</summary>
        public static double? Coordenada(string texto) =>
            double.TryParse((texto ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var valor) ? valor : (double?)null;

        /// <summary>A coordinate as a Spanish phone writes it and reads it ("40,4168"), whatever the culture of this machine.</summary>
        public static string ConComa(double? coordenada) => coordenada?.ToString(new NumberFormatInfo { NumberDecimalSeparator = "," });

        /// <summary>Stores a visit of the employee (IdTrabajador) to the client, now, at that position.</summary>
        public Visita RegistrarVisita(int idCliente, int idEmpleado, double? latitud, double? longitud, bool isNFC = false)
        {
            var visita = new Visita
            {
                Id = Visitas.Select(v => v.Id).DefaultIfEmpty(0).Max() + 1,
                IdCliente = idCliente, IdEmpleado = idEmpleado, FechaVisita = DateTimeOffset.Now, isNFC = isNFC,
                Latitud = ConComa(latitud), Longitud = ConComa(longitud),
            };
            Visitas.Add(visita);
            return visita;
        }
    }

    /// <summary>A visit to a client; stored keys of the app's WAPPClientesVisitasModel (coordinates with a decimal comma, Datos.ConComa).</summary>
    public class Visita
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        /// <summary>The employee's IdTrabajador.</summary>
        public int IdEmpleado { get; set; }
        public DateTimeOffset FechaVisita { get; set; }
        public bool isNFC { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
    }

    /// <summary>A route; keys of the app's RutasModel (the worker's names and user id are added when answering).</summary>
    public class Ruta
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public int IdTrabajador { get; set; }
        public bool Activo { get; set; } = true;
    }

    public class RutaCliente
    {
        public int Id { get; set; }
        public int IdRuta { get; set; }
        public int IdCliente { get; set; }
        public int Orden { get; set; }
    }

    public class RutaResponsable
    {
        public int Id { get; set; }
        public int IdRuta { get; set; }
        /// <summary>The supervisor's IdTrabajador.</summary>
        public int IdEmpleado { get; set; }
        public string DiaSemana { get; set; }
        public bool Activo { get; set; } = true;
    }
}
