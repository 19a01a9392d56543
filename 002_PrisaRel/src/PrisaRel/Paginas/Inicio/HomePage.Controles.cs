/*
 * Declares fields of the partial HomePage class, three Label fields and eleven Frame fields, which
 * every other part of HomePage can read.
 */
using System.Net.Http;
using PrisaRel.Paginas.Inicio;
using Newtonsoft.Json;
using Plugin.NFC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Inicio
{
    public partial class HomePage : ContentPage
    {
        // Built by InitializeComponent in HomePage.cs.
        Label empleadoLabel, numVehiculoLabel, fechaTrabajoLabel;
        Frame buttonRegistrarVentas, buttonAccion, buttonPedidos, buttonVisitas, buttonGastos, buttonPendiente,
            buttonRutas, buttonResumen, buttonAlmacenes, buttonMateriales, buttonPredefinidos;
    }
}
