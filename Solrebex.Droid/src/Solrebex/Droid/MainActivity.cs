/*
 * Starts the Android host for the Forms app. In OnCreate it records the screen size in
 * density-independent units, starts Forms and the app, asks for permissions, sets up the scanner
 * and registers the Facebook manager as the IFacebookCommand singleton. The window is then kept in
 * immersive fullscreen. Activity results go to FBManagerAndroid.Instance, which exists only once
 * OnCreate has created the manager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Solrebex.Shared;
using Android.Util;
using Xamarin.Facebook;
using Android.Media;

namespace Solrebex.Droid
{
	[Activity(Label = "Selmedor ID", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Set at the very start of OnCreate.
        /// </summary>
        public static MainActivity Instance { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;

            // Assigned before base.OnCreate, which reads these layout resources.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout._Tabbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout._Toolbar;

            base.OnCreate(bundle);

            int width = Resources.DisplayMetrics.WidthPixels;
            int height = Resources.DisplayMetrics.HeightPixels;
            float density = Resources.DisplayMetrics.Density;
            // Pixels become dp with the fraction dropped. For example, 1080 px at density 2.75
            // gives (1080 - 0.5) / 2.75 = 392.5, stored as 392.
            DeviceProperty.ScrW = (int)((width - 0.5f) / density);
            DeviceProperty.ScrH = (int)((height - 0.5f) / density);

            DeviceProperty.OS = "android";

            // Forms must be initialised before LoadApplication creates the app.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            LoadApplication(new App());
            RequestPermission();

            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // Creating the manager also sets FBManagerAndroid.Instance for OnActivityResult, and
            // each OnCreate replaces the previous manager.
            Xamarin.Forms.DependencyService.RegisterSingleton<Solrebex.Services.IFacebookCommand>(new FBManagerAndroid(this));

            HideSystemUI();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The fullscreen flags are applied again on every resume, not only in OnCreate.
            HideSystemUI();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Every permission result goes only to the ZXing handler; the base method is not
            // called.
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Each result reaches the Facebook manager first, which drops any without an Intent,
            // and then goes to the base class.
            FBManagerAndroid.Instance.SetActivityResult(requestCode, (int)resultCode, data);

            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void RequestPermission()
        {
            // Only the storage permission is checked, but when it is missing, storage, camera and
            // flashlight are requested together under request code 0.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != global::Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera, Android.Manifest.Permission.Flashlight }, 0);
            }
        }

        private void HideSystemUI()
        {
            var decorView = Window.DecorView;

            // The flags are ORed onto the current visibility, so any flags already set are kept.
            int uiOptions = (int)decorView.SystemUiVisibility;
            uiOptions |= (int)SystemUiFlags.LayoutStable;
            uiOptions |= (int)SystemUiFlags.Immersive;
            uiOptions |= (int)SystemUiFlags.ImmersiveSticky;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            uiOptions |= (int)SystemUiFlags.HideNavigation;

            Window.DecorView.SystemUiVisibility = (StatusBarVisibility) uiOptions;
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            // KeepScreenOn stops the display from sleeping while this window is shown.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
