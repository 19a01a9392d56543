/*
 * Holds one client's data as settable properties with no logic, so values are stored exactly as
 * assigned.
 */
using System;

namespace PrisaRel.Paginas.Clientes
{
    public class ItemCliente
    {
        public int Id { get; set; }
        public String Nombre { get; set; }
        public String Poblacion { get; set; }
        public String Estado { get; set; }

        public String EstadoAbrv { get; set; }

        public String TipoCliente { get; set; }

        /// <summary>
        /// Latitud is a String, so no numeric parsing or range check happens here.
        /// </summary>
        public String Latitud {get;set;}
    }
}
