using System.Threading.Tasks;

namespace PrisaRel.Clases
{
    /// <summary>
    /// The push-notification token of this device (DependencyService, platform side).
    /// </summary>
    public interface IRegistroNotificaciones
    {
        Task<string> getToken();
    }
}
