// Stand-in for the app's REST server (stubs/Server): the expenses data. Keys in datos.json: TiposGasto,
// Gastos (an expense's Fecha takes "hoy", "hoy-N" or a date, as FechaTrabajo).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Server
{
    public partial class Datos
    {
        /// <summary>Expense types; keys as the app's WAPPTipoGastoModel (Id 2 is the kilometre type).</summary>
        public List<TipoGasto> TiposGasto { get; set; } = new List<TipoGasto>();

        /// <summary>Expenses stored by POST Gastos, per employee (IdEmpleado = IdTrabajador) and day (Fecha).</summary>
        public List<Gasto> Gastos { get; set; } = new List<Gasto>();
    }

    public class TipoGasto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public double Precio { get; set; }
    }

    /// <summary>An expense; keys as the app's GastosModel (the body of POST Gastos).</summary>
    public class Gasto
    {
        public int Id { get; set; }
        public int IdTipoGasto { get; set; }
        public double Precio { get; set; }
        /// <summary>The day of the expense.</summary>
        [JsonConverter(typeof(FechaTrabajoConverter))]
        public DateTime Fecha { get; set; }
        public int IdEmpleado { get; set; }
        public string Observaciones { get; set; }
        public int? IdVehiculo { get; set; }
        public int? Kilometros { get; set; }
        public DateTimeOffset FechaAlta { get; set; }
        public bool GastoEmpleado { get; set; }
    }
}
