/*
 * Plain property bag for one expense row: ids, amount, dates, notes and display text such as
 * employee name and vehicle, with no behaviour.
 */
using System;

namespace PrisaRel.Paginas.Gastos
{
    public class ItemGastos
    {
        public String Gasto { get; set; }
        public String Nombre { get; set; }
        public String Apellidos { get; set; }
        public Int32 Id { get; set; }
        public Int32 IdTipoGasto { get; set; }
        public Double Precio { get; set; }
        public DateTimeOffset Fecha { get; set; }
        public Int32 IdEmpleado { get; set; }
        public String Observaciones { get; set; }
        /// <summary>
        /// Nullable unlike the other ids, so callers must check HasValue.
        /// </summary>
        public Int32? IdVehiculo { get; set; }
        public Int32? Kilometros { get; set; }
        public DateTimeOffset FechaAlta { get; set; }
        public String Vehiculo { get; set; }
    }
}
