/*
 * Builds the row template for a product list and defines the plain data classes for sales lines,
 * products, bulk product entries, ticket headers and predefined headers. The template's bindings
 * resolve by property name against whichever item is bound to each row, so the lowercase
 * `producto` and `familia` properties of the product classes are what fill its labels. The data
 * classes carry no logic; they only hold values.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using PrisaRel.Clases;
using Acr.UserDialogs;
using Plugin.NFC;
using Plugin.DeviceInfo;
using System.Net.NetworkInformation;
using Poz1.NFCForms.Abstract;

namespace PrisaRel.Paginas.Clientes
{
    public partial class ClientePage : ContentPage
    {
        /// <summary>
        /// The lambda given to DataTemplate runs once per realised cell, so each row gets its own
        /// Grid and Labels rather than sharing one set.
        /// </summary>
        internal static DataTemplate CrearPlantillaProductoSinPrecio()
        {
            return new DataTemplate(() =>
            {
                var colorTexto = Color.FromRgb(31, 138, 202);
                var tamanoTexto = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var grid = new Grid { Margin = new Thickness(10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The first column is fixed at 160 units for the product name, and the two star
                // columns split whatever width remains equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblVentaProductoSinPrecio = new Label
                {
                    StyleId = "lblVentaProductoSinPrecio",
                    FontSize = tamanoTexto,
                    TextColor = colorTexto,
                    VerticalTextAlignment = TextAlignment.Start
                };
                // The binding path is a case-sensitive property name, so renaming `producto` on
                // the bound class leaves this label blank without any error.
                lblVentaProductoSinPrecio.SetBinding(Label.TextProperty, "producto");
                grid.Children.Add(lblVentaProductoSinPrecio, 0, 0);

                var lblVentaProductoPrecioSinPrecio = new Label
                {
                    StyleId = "lblVentaProductoPrecioSinPrecio",
                    TextColor = colorTexto,
                    FontSize = tamanoTexto
                };
                grid.Children.Add(lblVentaProductoPrecioSinPrecio, 1, 0);

                var lblFamilia = new Label
                {
                    FontSize = tamanoTexto,
                    TextColor = colorTexto
                };
                lblFamilia.SetBinding(Label.TextProperty, "familia");
                grid.Children.Add(lblFamilia, 2, 0);

                // Wrapping the grid in a ViewCell lets a ListView use the template directly as its
                // ItemTemplate.
                return new ViewCell { View = grid };
            });
        }
    }

    /// <summary>
    /// Price, quantity and total are held as strings, so any arithmetic on them needs parsing
    /// first.
    /// </summary>
    public class ItemVenta
    {
        public int Id { get; set; }
        public string VentaProducto { get; set; }
        public string VentaPrecio { get; set; }
        public string VentaCantidad { get; set; }
        public string VentaTotal { get; set; }
        public DateTime Fecha { get; set; }

        public DateTime FechaAlta { get; set; }
    }
    /// <summary>
    /// The lowercase property names act as binding paths in the row template above.
    /// </summary>
    public class ItemProducto
    {
        public int Id { get; set; }
        public string producto { get; set; }
        public decimal precio { get; set; }
        public string familia { get; set; }

        public decimal baseImponible { get; set; }
        /// <summary>
        /// Unlike the other amounts, `baseIva` is a double, so combining it with the decimal fields
        /// needs an explicit cast.
        /// </summary>
        public double baseIva { get; set; }
        public decimal totalRecargo { get; set; }
        public decimal IVA { get; set; }
        public decimal precioSinRecargo { get; set; }
        public decimal TipoRecargo { get; set; }

        public int tipoIva { get; set; }
        /// <summary>
        /// The nullable `orden` lets a product exist without a sort position.
        /// </summary>
        public int? orden { get; set; }

    }
    /// <summary>
    /// This has the same fields as ItemProducto plus `cantidad`, which defaults to 0 when it is not
    /// set.
    /// </summary>
    public class ItemProductoMasivo
    {
        public int Id { get; set; }
        public string producto { get; set; }
        public decimal precio { get; set; }
        public string familia { get; set; }

        public decimal baseImponible { get; set; }
        public double baseIva { get; set; }
        public decimal totalRecargo { get; set; }
        public decimal IVA { get; set; }
        public decimal precioSinRecargo { get; set; }
        public decimal TipoRecargo { get; set; }

        public int tipoIva { get; set; }
        public int cantidad { get; set; }
        public int? orden { get; set; }

    }
    /// <summary>
    /// One ticket header together with its sale lines; `ventas` stays null until a list is
    /// assigned.
    /// </summary>
    public class Item
    {
        public int index { get; set; }
        public string ticket { get; set; }
        public string cliente { get; set; }
        public string tipoAlbaran { get; set; }
        public string empleado { get; set; }
        /// <summary>
        /// The nullable bool allows three states: true, false, or not specified.
        /// </summary>
        public bool? impresionAlbaranPrecio { get; set; }
        public string fecha { get; set; }
        public List<ItemVentaConsulta> ventas { get; set; }

    }
    public class ItemVentaConsulta
    {
        public int Id { get; set; }
        public string VentaProducto { get; set; }
        public string VentaCantidad { get; set; }
        public string VentaTotal { get; set; }
    }
    public class ItemCabeceraPredefinido
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
    }
}
