using Android.App;
using Android.OS;
using Dorletia.GTS.App.Droid.Helpers;

namespace Dorletia.GTS.App.Droid
{
    [Activity(Label = "MVT", MainLauncher = true)]
    public class MainActivity : Activity
    {
        // Null until this screen is created, so MainApplication can tell a push that started the app.
        public static BringAppForegound bringApp;
        public static bool HasCallInKilledState;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            bringApp = new BringAppForegound();
        }
    }
}
