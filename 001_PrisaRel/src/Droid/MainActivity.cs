using Android.App;
using Android.OS;

namespace PrisaRel.Droid
{
    [Activity(Label = "PrisaRel", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Opened from a push notification: its extras say what to show.
            Bundle extras = Intent?.Extras;
            if (extras != null && extras.ContainsKey("action"))
                LoadApplication(new App(extras.GetString("action")));
            else if (extras != null && extras.ContainsKey("titulo"))
                LoadApplication(new App(extras.GetString("titulo"), extras.GetString("mensaje")));
            else
                LoadApplication(new App());
        }
    }
}
