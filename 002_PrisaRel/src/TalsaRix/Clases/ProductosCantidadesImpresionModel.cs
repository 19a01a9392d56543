/*
 * Two shapes for print quantities: one ties a list of product counts to a client, the other holds
 * product counts alone, and each is marked by an index and a type string.
 */
using System.Collections.Generic;

namespace TalsaRix.Clases
{
    public class PredefinidosClientesCantidadesImpresion
    {
        public int index { get; set; }
        public string tipo { get; set; }
        public string cliente { get; set; }
        /// <summary>
        /// Each entry pairs a product name with its count.
        /// </summary>
        public List<ItemProductosClientes> productosClientes { get; set; }
    }

    public class ItemProductosClientes
    {
        public string producto { get; set; }
        public int cantidad { get; set; }
    }

    public class PredefinidosProductosCantidadesImpresion
    {
        public int index { get; set; }
        public string tipo { get; set; }
        public List<ItemProductos> productos { get; set; }
    }

    public class ItemProductos
    {
        public string producto { get; set; }
        public int cantidad { get; set; }
    }
    
}
