// Stand-in for the Acr.UserDialogs package (not served here): only the members this app calls.
namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    /// <summary>Remembers the loading message; whoever draws the screen (the phone) shows it.</summary>
    public class UserDialogsImpl : IUserDialogs
    {
        /// <summary>The loading text being shown ("" for a loading without text), null when hidden.</summary>
        public string LoadingTitle { get; private set; }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingTitle = title ?? "";
        }

        public void HideLoading()
        {
            LoadingTitle = null;
        }
    }
}
