// Part of the stand-in for Xamarin.Forms.Platform.Android: the two entry points an Android head calls,
// Forms.Init and FormsAppCompatActivity.LoadApplication.
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Prepares Xamarin.Forms on the calling thread, which becomes the UI thread (its SynchronizationContext is
        /// the headless dispatcher). Calling it again starts afresh (the previous app is cleared).
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Headless.Init(activity);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity an Xamarin.Forms Android app derives from.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Starts the app: OnStart, then its MainPage (and popups already pushed) appear.</summary>
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized || Headless.Current == null)
                throw new System.InvalidOperationException("Call Forms.Init() before LoadApplication()");
            Headless.Current.Load(application);
        }

        /// <summary>The back key: popups, modal pages and NavigationPages first; otherwise the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (Headless.Current == null || !Headless.Current.Back()) { }
        }
    }
}
