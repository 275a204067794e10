/*
 * Launcher activity that shows nothing itself: on create it starts MainActivity and finishes, so
 * Back from MainActivity does not return to it.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Solrebex.Droid
{
    [Activity(Label = "Selmedor ID", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(new Intent(this, typeof(MainActivity)));
            Finish();
        }
    }
}
