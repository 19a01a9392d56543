// Stand-in for the app's REST server (stubs/Server): the sales core data, seeded from datos.json — clients,
// VAT types, products, per-client prices, suppliers, worker actions, THE STOCK MOVEMENTS TABLE (Stocks),
// predefined orders and simplified invoices — and the rules every route that sells or moves stock uses.
// Each class has the keys of the app's model it stands for (the JSON model the app reads it into), so a row goes
// out as it is; keys marked "server only" are extra (the app ignores unknown keys).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public partial class Datos
    {
        public List<Cliente> Clientes { get; set; } = new List<Cliente>();

        public List<TipoIva> TiposIva { get; set; } = new List<TipoIva>();

        public List<Producto> Productos { get; set; } = new List<Producto>();

        /// <summary>What each client may buy and at what price (a client buys only the products listed here).</summary>
        public List<ClienteProducto> ClientesProductos { get; set; } = new List<ClienteProducto>();

        public List<Proveedor> Proveedores { get; set; } = new List<Proveedor>();

        /// <summary>Worker actions (AccionesTrabajadorModel): what a worker may do and with which flow.</summary>
        public List<Accion> Acciones { get; set; } = new List<Accion>();

        /// <summary>
        /// The stock movements: one StockModel row per receipt, sale, return or transfer line (POST Stocks stores
        /// it as sent, with a new Id). A row takes Cantidad out of IdAlmacenOrigen and puts it into IdAlmacen
        /// (either may be null); the stock of a warehouse is computed from these rows (<see cref="Existencias"/>).
        /// A sale line is a row with IdCliente and Ticket; the lines of a ticket are its delivery note.
        /// </summary>
        public List<Stock> Stocks { get; set; } = new List<Stock>();

        /// <summary>Number of the last ticket issued; the next is "T" + (this + 1), six digits.</summary>
        public int UltimoTicket { get; set; }

        public List<PedidoPredefinido> PedidosPredefinidos { get; set; } = new List<PedidoPredefinido>();

        public List<Factura> Facturas { get; set; } = new List<Factura>();

        /// <summary>Lines of the invoices (IdFactura); each invoiced stock row points to its line by IdFacturaDesglose.</summary>
        public List<DesgloseFactura> FacturasDesglose { get; set; } = new List<DesgloseFactura>();

        public Cliente ClientePorId(int id) => Clientes.FirstOrDefault(c => c.Id == id);

        public Producto ProductoPorId(int id) => Productos.FirstOrDefault(p => p.Id == id);

        /// <summary>The action with that IdAccion (the worker's own when there is one), or null.</summary>
        public Accion AccionPorId(int idAccion, int idTrabajador = 0) =>
            Acciones.Where(a => a.IdAccion == idAccion).OrderBy(a => a.IdTrabajador == idTrabajador ? 0 : 1).FirstOrDefault();

        /// <summary>Units of a product in a warehouse (of one lot when <paramref name="trazabilidad"/> is given): what came in less what went out.</summary>
        public int Existencias(int idAlmacen, int idProducto, string trazabilidad = null)
        {
            if (trazabilidad != null) return Lotes(idAlmacen, idProducto).GetValueOrDefault(trazabilidad); // units gone out without a lot count against the oldest lots
            var filas = Stocks.Where(s => s.IdProducto == idProducto).ToList();
            return filas.Where(s => s.IdAlmacen == idAlmacen).Sum(s => s.Cantidad) - filas.Where(s => s.IdAlmacenOrigen == idAlmacen).Sum(s => s.Cantidad);
        }

        /// <summary>What a client owes: the total of his lines not collected (IdEstadoAlbaran other than 1 COBRADO), his returns (IdAccion 6) taken off.</summary>
        public decimal Deuda(int idCliente) =>
            Stocks.Where(s => s.IdCliente == idCliente && s.IdEstadoAlbaran != 1).Sum(s => s.IdAccion == 6 ? -s.TotalLinea : s.TotalLinea);

        /// <summary>The lines of a ticket of a client (its delivery note), first registered first.</summary>
        public List<Stock> LineasDeTicket(string ticket, int idCliente) =>
            Stocks.Where(s => s.Ticket == ticket && s.IdCliente == idCliente).OrderBy(s => s.FechaAlta).ThenBy(s => s.Id).ToList();

        /// <summary>Issues the next ticket number, e.g. "T000121".</summary>
        public string NuevoTicket() => "T" + (++UltimoTicket).ToString("D6");

        /// <summary>Stores a movement with a new Id.</summary>
        public Stock Registrar(Stock fila)
        {
            fila.Id = Stocks.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
            Stocks.Add(fila);
            return fila;
        }

        /// <summary>
        /// A client's return line (IdAccion 6): the app names his van as its origin, as for a sale, but the units come back
        /// into it, so the row is stored with the van as IdAlmacen.
        /// </summary>
        public static void DevolverAlAlmacen(Stock fila)
        {
            if (fila.IdAccion != 6 || fila.IdCliente == null || fila.IdAlmacenOrigen == null) return;
            fila.IdAlmacen = fila.IdAlmacenOrigen;
            fila.IdAlmacenOrigen = null;
        }

        /// <summary>
        /// Whether a movement may be stored: 200; 404 when the product is unknown or its origin warehouse lacks the
        /// units; 409 when its ticket is invoiced; 402 when it is a sale not collected (IdEstadoAlbaran other than 1) that
        /// would take the client's debt over his credit limit.
        /// </summary>
        public int ComprobarMovimiento(Stock fila)
        {
            if (ProductoPorId(fila.IdProducto) == null) return 404;
            if (fila.IdAlmacenOrigen != null && Existencias(fila.IdAlmacenOrigen.Value, fila.IdProducto, fila.Trazabilidad) < fila.Cantidad)
                return 404;
            if (fila.IdCliente == null) return 200;
            if (!string.IsNullOrEmpty(fila.Ticket) && LineasDeTicket(fila.Ticket, fila.IdCliente.Value).Any(s => s.Facturado)) return 409;
            var cliente = ClientePorId(fila.IdCliente.Value);
            if (cliente != null && cliente.CreditoActivo && cliente.CreditoLimite != null && fila.IdEstadoAlbaran != 1 && fila.IdAccion != 6 &&
                Deuda(cliente.Id) + fila.TotalLinea > (decimal)cliente.CreditoLimite.Value)
                return 402;
            return 200;
        }

        /// <summary>The client as the app gets it: CantidadPendiente = his delivery notes not collected.</summary>
        public Cliente ParaApp(Cliente cliente)
        {
            cliente.CantidadPendiente = Stocks.Where(s => s.IdCliente == cliente.Id && s.IdEstadoAlbaran != 1 && s.Ticket != null)
                .Select(s => s.Ticket).Distinct().Count();
            return cliente;
        }

        /// <summary>
        /// A product at a client's price, every WAPPClienteProductoModel key filled: PrecioSinRecargo = the price with
        /// VAT (the client's, else the product's), BaseImponible without VAT, TotalRecargo = the equivalence surcharge
        /// per unit when the client pays it, Precio = what a unit costs him (PrecioSinRecargo + TotalRecargo).
        /// </summary>
        public ClienteProducto PrecioDe(Cliente cliente, Producto producto)
        {
            var fila = ClientesProductos.FirstOrDefault(f => f.IdCliente == cliente.Id && f.IdProducto == producto.Id);
            decimal conIva = fila?.Precio ?? producto.Precio;
            decimal iva = TiposIva.FirstOrDefault(t => t.Id == producto.IdTipoIva)?.Porcentaje ?? 0;
            decimal recargo = cliente.RecargoEquivalencia ? (decimal)producto.RecargoEquivalencia : 0;
            decimal baseImponible = Math.Round(conIva / (1 + iva / 100), 2);
            decimal totalRecargo = Math.Round(baseImponible * recargo / 100, 2);
            return new ClienteProducto
            {
                Id = fila?.Id ?? 0, IdCliente = cliente.Id, IdProducto = producto.Id, Activo = fila?.Activo ?? true,
                Producto = producto.Nombre, Familia = producto.Familia, Concepto = producto.Concepto, Orden = producto.Orden,
                Comision = producto.Comision, IdComision = producto.IdComision, TipoComision = fila?.TipoComision, IvaIncluido = true,
                TipoIva = producto.IdTipoIva, IVA = iva, BaseImponible = baseImponible, PrecioSinRecargo = conIva,
                TipoRecargo = recargo, TotalRecargo = totalRecargo, Precio = conIva + totalRecargo,
            };
        }

        /// <summary>What a client may buy (his active ClientesProductos rows), at his prices, in the products' Orden.</summary>
        public List<ClienteProducto> ProductosDeCliente(Cliente cliente) =>
            ClientesProductos.Where(f => f.IdCliente == cliente.Id && f.Activo)
                .Select(f => ProductoPorId(f.IdProducto)).Where(p => p != null && p.Activo)
                .Select(p => PrecioDe(cliente, p)).OrderBy(p => p.Orden ?? int.MaxValue).ToList();

        /// <summary>A sale line of <paramref name="cantidad"/> units at a client's price, amounts as the app computes them (ClientePage.insertaStockMasivo).</summary>
        public static Stock LineaDeVenta(ClienteProducto precio, int cantidad) => new Stock
        {
            IdCliente = precio.IdCliente, IdProducto = precio.IdProducto, Cantidad = cantidad,
            PrecioCompraUnidad = precio.Precio.Value, TotalLinea = precio.Precio.Value * cantidad,
            BaseImponible = precio.BaseImponible, IdTipoIva = precio.TipoIva, RecargoEquivalencia = precio.TipoRecargo,
            TotalLineaSinRecargo = precio.PrecioSinRecargo * cantidad,
        };

        /// <summary>A stock row as a WAPPVentasTicketModel (the sale line the app lists).</summary>
        public VentaTicket VentaDe(Stock s)
        {
            var cliente = s.IdCliente == null ? null : ClientePorId(s.IdCliente.Value);
            var producto = ProductoPorId(s.IdProducto);
            return new VentaTicket
            {
                Id = s.Id, Fecha = s.Fecha, FechaAlta = s.FechaAlta, Producto = producto?.Nombre, Cantidad = s.Cantidad, Ticket = s.Ticket,
                TotalLinea = (double)s.TotalLinea, PrecioCompraUnidad = (double)s.PrecioCompraUnidad,
                Descripcion = AccionPorId(s.IdAccion, s.IdTrabajadorDescarga)?.Descripcion, IdCliente = s.IdCliente ?? 0,
                IdEstadoAlbaran = s.IdEstadoAlbaran, Cliente = cliente?.Nombre, IdTrabajadorDescarga = s.IdTrabajadorDescarga,
                IdAccion = s.IdAccion, ConceptoProducto = producto?.Concepto, ImpresionPrecioAlbaran = cliente?.ImpresionPrecioAlbaran,
                NombreTrabajador = Usuarios.FirstOrDefault(u => u.IdTrabajador == s.IdTrabajadorDescarga)?.Nombre,
                Hora = new TimeSpan(s.FechaMovil.Hour, s.FechaMovil.Minute, s.FechaMovil.Second), IdFacturaDesglose = s.IdFacturaDesglose,
            };
        }
    }

    /// <summary>A client; keys as the app's ClientesModel. CantidadPendiente is computed when answering (Datos.ParaApp).</summary>
    public class Cliente
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Telefono { get; set; }
        public string Direccion { get; set; }
        public string CP { get; set; }
        public string Email { get; set; }
        public string Observaciones { get; set; }
        public int IdEstado { get; set; } = 1;
        /// <summary>Must not be empty: the client list shows its first letter.</summary>
        public string Estado { get; set; } = "Activo";
        /// <summary>The client's usual payment: 1 COBRADO, 2 VALE, 3 pending collection.</summary>
        public int IdEstadoAlbaran { get; set; }
        public string NombreResponsable { get; set; }
        public string ApellidosResponsable { get; set; }
        public string DNIResponsable { get; set; }
        public bool Gasolinera { get; set; }
        public string NIF { get; set; }
        /// <summary>Pays the equivalence surcharge (the product's RecargoEquivalencia %).</summary>
        public bool RecargoEquivalencia { get; set; }
        public string Poblacion { get; set; }
        public string TipoCliente { get; set; }
        public string Zona { get; set; }
        public bool ListaAmarilla { get; set; }
        public string RazonSocial { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
        public int CantidadPendiente { get; set; }
        public bool Seguimiento { get; set; }
        /// <summary>Shows AvisoApp when the client's sale page opens.</summary>
        public bool AvisoAppActivo { get; set; }
        public string AvisoApp { get; set; }
        /// <summary>With CreditoLimite: a sale not collected may not take the debt over the limit (402).</summary>
        public bool CreditoActivo { get; set; }
        public double? CreditoLimite { get; set; }
        /// <summary>True: the delivery note shows no prices (the sale page shows its panel without prices).</summary>
        public bool ImpresionPrecioAlbaran { get; set; }
        public bool? ImpresionIvaNoIncluido { get; set; }
        public string ImpresionPersonalizada { get; set; }
        public bool? ActivarImpresionPersonalizada { get; set; }
        public int? IdLogo { get; set; }
        /// <summary>True: his delivery notes may be turned into simplified invoices (Stocks/FacturaSimplificada).</summary>
        public bool? EsFacturaSimplificada { get; set; }
    }

    /// <summary>A VAT type (products' IdTipoIva): its percentage. Server only.</summary>
    public class TipoIva
    {
        public int Id { get; set; }
        public decimal Porcentaje { get; set; }
    }

    /// <summary>A product; keys as the app's WAPPProductosModel, plus Precio (server only).</summary>
    public class Producto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public int IdTipoIva { get; set; }
        public int IdComision { get; set; }
        public double Comision { get; set; }
        public int Tipo { get; set; }
        public string Concepto { get; set; }
        /// <summary>Equivalence surcharge %, charged to clients with RecargoEquivalencia.</summary>
        public double RecargoEquivalencia { get; set; }
        public bool Activo { get; set; } = true;
        public string Familia { get; set; }
        public int? Orden { get; set; }
        /// <summary>Server only: the tariff price of a unit, VAT included (used when a client has no price of his own).</summary>
        public decimal Precio { get; set; }
    }

    /// <summary>
    /// A product a client may buy; keys as the app's WAPPClienteProductoModel. In datos.json a row needs Id, IdCliente,
    /// IdProducto and Activo, and Precio (VAT included) when the client pays other than the tariff; the other keys are
    /// filled when answering (Datos.PrecioDe).
    /// </summary>
    public class ClienteProducto
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        public int IdProducto { get; set; }
        public decimal? Precio { get; set; }
        public double Comision { get; set; }
        public int IdComision { get; set; }
        public bool IvaIncluido { get; set; }
        public string Concepto { get; set; }
        public bool Activo { get; set; } = true;
        public string Producto { get; set; }
        public string Familia { get; set; }
        public string TipoComision { get; set; }
        public int TipoIva { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal TotalRecargo { get; set; }
        /// <summary>The VAT percentage.</summary>
        public decimal IVA { get; set; }
        public decimal PrecioSinRecargo { get; set; }
        /// <summary>The equivalence surcharge percentage charged to this client (0 when he does not pay it).</summary>
        public decimal TipoRecargo { get; set; }
        public int? Orden { get; set; }
    }

    /// <summary>A supplier; keys as the app's WAPPProveedorModel.</summary>
    public class Proveedor
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>An action a worker may do; keys as the app's AccionesTrabajadorModel. IdFlujo 1 entry, 2 exit, 3 transfer.</summary>
    public class Accion
    {
        public int Id { get; set; }
        public int IdAccion { get; set; }
        public string Descripcion { get; set; }
        public int IdFlujo { get; set; }
        public bool Activo { get; set; } = true;
        public int IdTipoOperacionSalida { get; set; }
        public int IdTrabajador { get; set; }
        public bool ActivoAccionTrabajador { get; set; } = true;
        public int IdTipoOperacionTraspaso { get; set; }
        public int IdFlujoAlmacen { get; set; }
        public string TipoOpercionTraspaso { get; set; }
        public string FlujoAlmacen { get; set; }
    }

    /// <summary>A stock movement; keys as the app's StockModel (the body of POST Stocks).</summary>
    public class Stock
    {
        public int Id { get; set; }
        public int IdFlujo { get; set; }
        public DateTimeOffset Fecha { get; set; }
        public int? IdCliente { get; set; }
        public int IdProducto { get; set; }
        public int Cantidad { get; set; }
        public int IdTrabajadorDescarga { get; set; }
        public decimal PrecioCompraUnidad { get; set; }
        public int IdProveedor { get; set; }
        public string Albaran { get; set; }
        /// <summary>1 COBRADO, 2 VALE, 3 pending collection.</summary>
        public int IdEstadoAlbaran { get; set; }
        public bool CobradoEmpleado { get; set; }
        public bool Facturado { get; set; }
        public DateTimeOffset? FechaCobro { get; set; }
        public decimal TotalLinea { get; set; }
        public DateTimeOffset FechaCobroEmpleado { get; set; }
        public int? IdEmpleadoCobro { get; set; }
        public DateTimeOffset FechaAlta { get; set; }
        public int? IdFacturaDesglose { get; set; }
        public string Ticket { get; set; }
        public DateTimeOffset FechaMovil { get; set; }
        /// <summary>The lot.</summary>
        public string Trazabilidad { get; set; }
        public int IdTrazabilidad { get; set; }
        public int IdAccion { get; set; }
        /// <summary>Warehouse the units go into (null: none, e.g. a sale).</summary>
        public int? IdAlmacen { get; set; }
        public int CantidadUsada { get; set; }
        public int CantidadDisponible { get; set; }
        /// <summary>Warehouse the units come out of (null: none, e.g. a receipt).</summary>
        public int? IdAlmacenOrigen { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
        /// <summary>Per unit.</summary>
        public decimal BaseImponible { get; set; }
        public int IdTipoIva { get; set; }
        /// <summary>The equivalence surcharge percentage.</summary>
        public decimal RecargoEquivalencia { get; set; }
        public decimal TotalLineaSinRecargo { get; set; }
    }

    /// <summary>A sale line as the app lists it; keys as the app's WAPPVentasTicketModel (answers only).</summary>
    public class VentaTicket
    {
        public int Id { get; set; }
        public DateTimeOffset Fecha { get; set; }
        public DateTimeOffset FechaAlta { get; set; }
        public string Producto { get; set; }
        public int Cantidad { get; set; }
        public string Ticket { get; set; }
        public double TotalLinea { get; set; }
        public double PrecioCompraUnidad { get; set; }
        public string Descripcion { get; set; }
        public int IdCliente { get; set; }
        public int IdEstadoAlbaran { get; set; }
        public string Cliente { get; set; }
        public int IdTrabajadorDescarga { get; set; }
        public int IdAccion { get; set; }
        public int CantidadPendiente { get; set; }
        public string ConceptoProducto { get; set; }
        public bool? ImpresionPrecioAlbaran { get; set; }
        public string NombreTrabajador { get; set; }
        public TimeSpan? Hora { get; set; }
        public decimal? Distancia { get; set; }
        public int? IdFacturaDesglose { get; set; }
    }

    /// <summary>A client's predefined order: a named set of products and quantities (the list of a client's predefined orders gives Id and Descripcion).</summary>
    public class PedidoPredefinido
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        public string Descripcion { get; set; }
        public List<LineaPredefinida> Lineas { get; set; } = new List<LineaPredefinida>();
    }

    public class LineaPredefinida
    {
        public int IdProducto { get; set; }
        public int Cantidad { get; set; }
    }

    /// <summary>An invoice; keys as the app's WFacturasVFModel. Its lines are in Datos.FacturasDesglose.</summary>
    public class Factura
    {
        public int Id { get; set; }
        public string NumFactura { get; set; }
        public DateTime? FechaFactura { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public decimal? TotalIva { get; set; }
        public decimal? TotalRecargoEquivalencia { get; set; }
        public decimal? TotalLinea { get; set; }
        public decimal? totalBaseImponible { get; set; }
        public int IdCliente { get; set; }
        public string Nombre { get; set; }
        public string RazonSocial { get; set; }
        public string NIF { get; set; }
        public string Direccion { get; set; }
        public string CP { get; set; }
        public string Poblacion { get; set; }
        public string Provincia { get; set; }
        public bool? EsVeriFactu { get; set; }
        /// <summary>"F2" for a simplified invoice.</summary>
        public string TipoFactura { get; set; }
    }

    /// <summary>A line of an invoice; keys as the app's WDesgloseFacturaModel (Tipo = the VAT percentage).</summary>
    public class DesgloseFactura
    {
        public int Id { get; set; }
        public int IdFactura { get; set; }
        public int Cantidad { get; set; }
        public decimal Precio { get; set; }
        public decimal BaseImponible { get; set; }
        public string Nombre { get; set; }
        public decimal? TotalIva { get; set; }
        public decimal? TotalLinea { get; set; }
        public int Tipo { get; set; }
        public string Concepto { get; set; }
        public decimal? RecargoEquivalencia { get; set; }
        public int? IdTipoIva { get; set; }
        public string ConceptoProducto { get; set; }
        public string CodigoArticulo { get; set; }
        public int Expr1 { get; set; }
        public int? IdDesglose { get; set; }
        public decimal? TipoRecargo { get; set; }
    }
}
