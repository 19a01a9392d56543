// Stand-in for the app's REST server (stubs/Server): invoices to be collected by an employee. Key in
// datos.json: FacturasPendientes (FechaFactura takes "hoy", "hoy-N" or a date, as FechaTrabajo); the client's name
// comes from Datos.Clientes (Datos.Ventas.cs) by IdCliente.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Server
{
    public partial class Datos
    {
        public List<FacturaPendiente> FacturasPendientes { get; set; } = new List<FacturaPendiente>();
    }

    /// <summary>An invoice an employee has to collect; collected once FechaCobro is set.</summary>
    public class FacturaPendiente
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        public string NumFactura { get; set; }
        [JsonConverter(typeof(FechaTrabajoConverter))]
        public DateTime FechaFactura { get; set; }
        public decimal TotalLinea { get; set; }
        /// <summary>IdTrabajador of the employee who has to collect it.</summary>
        public int IdEmpleadoAsignadoCobro { get; set; }
        public DateTime? FechaCobro { get; set; }
        public int? IdEmpleadoCobro { get; set; }
    }
}
