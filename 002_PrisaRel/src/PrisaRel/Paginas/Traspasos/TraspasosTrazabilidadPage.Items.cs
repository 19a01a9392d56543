/*
 * Defines a three-column list cell for lot rows and the plain data classes behind traspaso and
 * traceability lists. The cell's labels bind by property name, so they show values only when the
 * item's property names match the binding paths.
 */
using System;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.Net.Http;

namespace PrisaRel.Paginas.Traspasos
{
    public partial class TraspasosTrazabilidadPage : ContentPage
    {
        public TraspasosTrazabilidadPage()
        {
            // Loads the page's XAML layout; elements named in it stay null until this has run.
            InitializeComponent();
        }

        /// <summary>
        /// Lot row of productosListView: product, lot and quantity of an ItemTrazabilidad.
        /// </summary>
        private object CrearCeldaTrazabilidad()
        {
            Grid grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The two star columns split equally whatever width is left after this fixed 50-unit
            // quantity column and the grid's spacing.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            // Each array index is also the label's column, so this order sets the column order.
            // The strings are binding paths, and a path that matches no property leaves its label
            // empty without an error.
            string[] campos = { "Producto", "Trazabilidad", "Cantidad" };
            for (int i = 0; i < campos.Length; i++)
            {
                Label label = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White };
                label.SetBinding(Label.TextProperty, campos[i]);
                grid.Children.Add(label, i, 0);
            }
            // The ViewCell is returned as object, which fits the Func<object> form a DataTemplate
            // accepts.
            return new ViewCell { View = grid };
        }
    }

    public class ItemTraspasoTrazabilidad
    {
        public int Id { get; set; }
        public string TraspasoProducto { get; set; }
        public string TraspasoAlmacen { get; set; }
        /// <summary>
        /// Quantities here are strings, while ItemTrazabilidad.Cantidad is an int.
        /// </summary>
        public string TraspasoCantidad { get; set; }
        public string TraspasoDisponible { get; set; }
        public string TraspasoAccion { get; set; }
    }

    public class ItemTrazabilidad
    {
        public int Index { get; set; }
        public int Id { get; set; }
        public int IdStock { get; set; }
        public string Producto { get; set; }
        public int Cantidad { get; set; }
        public string Trazabilidad { get; set; }
    }
    public class ItemProductoTrazabilidad
    {
        /// <summary>
        /// These lowercase names must be matched exactly by any binding path, because paths are
        /// case-sensitive.
        /// </summary>
        public int index { get; set; }
        public int Id { get; set; }
        public string producto { get; set; }
        public string familia { get; set; }
    }
}
