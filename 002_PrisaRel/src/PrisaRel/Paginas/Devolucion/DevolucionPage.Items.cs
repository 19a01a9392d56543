/*
 * Holds plain data classes with no behaviour: this part of the page adds no members, ItemVenta
 * carries one sale line with its amounts as text, and ItemProducto carries a product's price and
 * tax figures.
 */
using System;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Devolucion {

    public partial class DevolucionPage : ContentPage {
        
    }





   
    /// <summary>
    /// Price, quantity and total are strings, so any arithmetic on them needs parsing first.
    /// </summary>
    public class ItemVenta {
        public int Id { get; set; }
        public string VentaProducto { get; set; }
        public string VentaPrecio { get; set; }
        public string VentaCantidad { get; set; }
        public string VentaTotal { get; set; }


        public DateTime Fecha { get; set; }
        public DateTime FechaAlta { get; set; }
    }


    public class ItemProducto {
        public int Id { get; set; }
        public string producto { get; set; }
        public decimal precio { get; set; }
        public string familia { get; set; }
        public decimal baseImponible { get; set; }
        /// <summary>
        /// baseIva is a double while the other amounts are decimal, so combining them needs an
        /// explicit cast.
        /// </summary>
        public double baseIva { get; set; }
        public decimal totalRecargo { get; set; }
        public decimal IVA { get; set; }
        public decimal precioSinRecargo { get; set; }
        public decimal TipoRecargo { get; set; }
        public int tipoIva { get; set; }
        /// <summary>
        /// Nullable, so it stays null when no order value is set.
        /// </summary>
        public int? orden { get; set; }


    }
}
