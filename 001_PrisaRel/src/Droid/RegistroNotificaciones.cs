// Stand-in for the push service's token on Android (a push service can't be had here): each
// device gets one token, made from its device id.
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using PrisaRel.Clases;
using Xamarin.Forms;

[assembly: Dependency(typeof(PrisaRel.Droid.RegistroNotificaciones))]
namespace PrisaRel.Droid
{
    public class RegistroNotificaciones : IRegistroNotificaciones
    {
        public Task<string> getToken()
        {
            return Task.FromResult("push-" + CrossDeviceInfo.Current.Id);
        }
    }
}
