using System.Net.Http;
using PrisaRel.Paginas.Inicio;
using Newtonsoft.Json;
using Plugin.NFC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Inicio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
    }
}
