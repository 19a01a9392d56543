// Stand-in for the app's REST server (stubs/Server): the clients' orders, seeded from datos.json — the orders
// (Pedidos, keys of the app's WAPPClientePedidoModel), their lines (PedidosDesglose, keys of
// WAPPClientePedidoDesgloseModel) — and the push notifications the app sends after an order (Notificaciones).
// Names (client, product, employees, priority) and the client's position are filled when answering (Datos.ParaApp).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public partial class Datos
    {
        /// <summary>The orders; pending while Servido is false.</summary>
        public List<PedidoCliente> Pedidos { get; set; } = new List<PedidoCliente>();

        /// <summary>Lines of the orders (IdClientePedido = the order's Id).</summary>
        public List<PedidoDesglose> PedidosDesglose { get; set; } = new List<PedidoDesglose>();

        /// <summary>Notifications sent by POST AppRegistrosNotificaciones.</summary>
        public List<Notificacion> Notificaciones { get; set; } = new List<Notificacion>();

        public PedidoCliente PedidoPendiente(int id) => Pedidos.FirstOrDefault(p => p.Id == id && !p.Servido);

        public List<PedidoDesglose> LineasDePedido(int idPedido) => PedidosDesglose.Where(l => l.IdClientePedido == idPedido).OrderBy(l => l.Id).ToList();

        /// <summary>The worker with that IdTrabajador, not blocked, or null.</summary>
        public Usuario Trabajador(int? idTrabajador) => Usuarios.FirstOrDefault(u => u.IdTrabajador == idTrabajador && u.IdEstado != 2);

        /// <summary>The workers not blocked (<paramref name="activos"/> true) or the blocked ones, with the keys of the app's UsuariosInternosCortoModel.</summary>
        public List<EmpleadoCorto> Empleados(bool activos) =>
            Usuarios.Where(u => (u.IdEstado != 2) == activos).Select(u => new EmpleadoCorto(u.Id, u.IdTrabajador, u.Nombre, u.Apellidos)).ToList();

        /// <summary>An order and its lines as the app gets them, names filled; its position is the client's.</summary>
        public PedidoConDesglose ParaApp(PedidoCliente pedido)
        {
            var cliente = ClientePorId(pedido.IdCliente);
            pedido.Cliente = cliente?.Nombre;
            pedido.Zona = cliente?.Zona;
            pedido.Latitud = cliente?.Latitud;
            pedido.Longitud = cliente?.Longitud;
            pedido.Prioridad = pedido.IdPrioridad >= 1 && pedido.IdPrioridad <= 3 ? new[] { "Baja", "Media", "Alta" }[pedido.IdPrioridad - 1] : null;
            pedido.EmpleadoPedido = NombreCompleto(pedido.IdEmpleadoPedido);
            pedido.EmpleadoAsignado = NombreCompleto(pedido.IdEmpleadoAsignado);
            pedido.EmpleadoServido = NombreCompleto(pedido.IdEmpleadoServido);
            var lineas = LineasDePedido(pedido.Id);
            foreach (var l in lineas) l.Nombre = ProductoPorId(l.IdProducto ?? 0)?.Nombre ?? l.Nombre;
            return new PedidoConDesglose { pedido = pedido, pedidoDesglose = lineas };
        }

        private string NombreCompleto(int? idTrabajador)
        {
            var u = Usuarios.FirstOrDefault(x => x.IdTrabajador == idTrabajador);
            return u == null ? null : (u.Nombre + " " + u.Apellidos).Trim();
        }
    }

    /// <summary>An order; keys as the app's WAPPClientePedidoModel. Cliente, Zona, Prioridad, Empleado*, Latitud and Longitud are filled when answering.</summary>
    public class PedidoCliente
    {
        public string ABrv { get; set; }
        public string Zona { get; set; }
        public int Id { get; set; }
        public int IdCliente { get; set; }
        /// <summary>The observations.</summary>
        public string Pedido { get; set; }
        public int IdEmpleadoPedido { get; set; }
        public DateTimeOffset FechaPedido { get; set; }
        public bool Servido { get; set; }
        public DateTimeOffset? FechaServido { get; set; }
        public int? IdEmpleadoServido { get; set; }
        public string EmpleadoServido { get; set; }
        public string EmpleadoPedido { get; set; }
        public string Cliente { get; set; }
        public TimeSpan HoraServido { get; set; }
        public int Cantidad { get; set; }
        public int IdProducto { get; set; }
        public TimeSpan HoraPedido { get; set; }
        /// <summary>1 Baja, 2 Media, 3 Alta.</summary>
        public int IdPrioridad { get; set; }
        public string Prioridad { get; set; }
        public DateTimeOffset FechaRegistroPedido { get; set; }
        /// <summary>IdTrabajador of the worker who is to serve it (null: nobody yet).</summary>
        public int? IdEmpleadoAsignado { get; set; }
        public string EmpleadoAsignado { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
    }

    /// <summary>A line of an order; keys as the app's WAPPClientePedidoDesgloseModel (Nombre = the product's, filled when answering).</summary>
    public class PedidoDesglose
    {
        public int Id { get; set; }
        public int IdClientePedido { get; set; }
        public string Nombre { get; set; }
        public int? Cantidad { get; set; }
        public int? IdProducto { get; set; }
    }

    /// <summary>An order with its lines; keys as the app's PedidoClienteConsultaDatosModel (the pending orders' answer, a new order's body).</summary>
    public class PedidoConDesglose
    {
        public PedidoCliente pedido { get; set; }
        public List<PedidoDesglose> pedidoDesglose { get; set; }
    }

    /// <summary>A worker as the app's UsuariosInternosCortoModel (and the keys of UsuarioModel the order page reads).</summary>
    public record EmpleadoCorto(int Id, int IdTrabajador, string Nombre, string Apellidos);

    /// <summary>A notification sent: the app's keys, plus Id and the sender's user Id (server only).</summary>
    public class Notificacion
    {
        public int Id { get; set; }
        public int IdUsuario { get; set; }
        public string sender { get; set; }
        public string content { get; set; }
        public List<string> tags { get; set; }
        public List<int> idUsuarios { get; set; }
        public string status { get; set; }
    }
}
