using System;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using PrisaRel.Comun;
using PrisaRel.Paginas.Ventas;
using PrisaRel.Comun.Sincronizar;
using PrisaRel.Paginas.Generico;
using Acr.UserDialogs;
using PrisaRel.Comun.Handler;
using System.Net.Http;

namespace PrisaRel.Paginas.Traspasos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TraspasosTrazabilidadPage : ContentPage
    {
        public TraspasosTrazabilidadPage()
        {
            // Must run before anything touches listTrazabilidadPage, which stays null until the
            // XAML is loaded.
            InitializeComponent();
        }

    }

    public class ItemTraspasoTrazabilidad
    {
        public int Id { get; set; }
        public string TraspasoProducto { get; set; }
        public string TraspasoAlmacen { get; set; }
        /// <summary>
        /// Kept as text, unlike ItemTrazabilidad.Cantidad, which is an int.
        /// </summary>
        public string TraspasoCantidad { get; set; }
        public string TraspasoDisponible { get; set; }
        public string TraspasoAccion { get; set; }
    }

    /// <summary>
    /// Row shape for listTrazabilidadPage: the XAML template binds Producto, Trazabilidad and
    /// Cantidad by name, so renaming any of them leaves that column blank without a build error.
    /// </summary>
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
        public int index { get; set; }
        public int Id { get; set; }
        public string producto { get; set; }
        public string familia { get; set; }
    }
}
