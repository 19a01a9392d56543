/*
 * Declares two plain data shapes nested in the page: Item, one sale record whose ventas list holds
 * its lines, and ItemVenta, one such line.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Consulta
{
    public partial class VntasConsultasPage : ContentPage
    {
        public class Item
        {
            public int index { get; set; }
            public string nticket { get; set; }
            public string ticket { get; set; }
            public string cliente { get; set; }
            public double total { get; set; }
            public string tipoAlbaran { get; set; }
            public int idAccion { get; set; }
            public int idCliente { get; set; }
            /// <summary>
            /// Null until assigned, since the class sets no default list.
            /// </summary>
            public List<ItemVenta> ventas { get; set; }

        }
        public class ItemVenta
        {
            public int Id { get; set; }
            public string VentaProducto { get; set; }
            /// <summary>
            /// Price, quantity and line total are strings, unlike the double total on Item, so any
            /// sum over them needs parsing first.
            /// </summary>
            public string VentaPrecio { get; set; }
            public string VentaCantidad { get; set; }
            public string VentaTotal { get; set; }
        }
    }
}
