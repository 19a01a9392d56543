/*
 * Plain property bag for one expense type: id, name and price.
 */
using System;

namespace PrisaRel.Paginas.Gastos
{
    public class ItemTipoGasto
    {
        public Int32 Id { get; set; }
        public String Nombre { get; set; }
        public Double Precio { get; set; }
    }
}
