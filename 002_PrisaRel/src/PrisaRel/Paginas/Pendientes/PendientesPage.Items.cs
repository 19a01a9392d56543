/*
 * Defines two plain data types nested in PendientesPage: Item describes one pending record with
 * its customer, amount, date and state, and holds its sale lines as a list of ItemVenta. Both
 * types only hold properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    public partial class PendientesPage : ContentPage
    {
        public class Item
        {
            public int index { get; set; }
            public string nticket { get; set; }
            public string ticket { get; set; }
            public string cliente { get; set; }
            public decimal total { get; set; }
            public string tipoAlbaran { get; set; }
            public int idAccion { get; set; }
            public int idCliente { get; set; }
            public DateTimeOffset fecha { get; set; }
            public string estado { get; set; }
            public string tipoOperacion { get; set; }
            /// <summary>
            /// Not initialised here, so it stays null until a caller assigns a list.
            /// </summary>
            public List<ItemVenta> ventas { get; set; }
        }
        public class ItemVenta
        {
            public int Id { get; set; }
            public string VentaProducto { get; set; }
            /// <summary>
            /// Price, quantity and line total are strings, so any arithmetic on them needs parsing
            /// first, unlike Item.total, which is a decimal.
            /// </summary>
            public string VentaPrecio { get; set; }
            public string VentaCantidad { get; set; }
            public string VentaTotal { get; set; }
        }
    }
}
