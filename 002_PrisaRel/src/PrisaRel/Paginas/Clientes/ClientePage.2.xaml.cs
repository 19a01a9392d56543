using Xamarin.Forms;

namespace PrisaRel.Paginas.Clientes
{
    public partial class ClientePage : ContentPage
    {
    }
}
