/*
 * Starts the app on Android: initializes Xamarin.Forms, puts the Android file loader and app
 * helper into the static slots the shared code reads, then loads App.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BIKLite.Droid
{
    [Activity(Label = "BIKLite", MainLauncher = true)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            BIKLiteDataLoader.streamLoader = new BikFileStreamLoader();
            BikAppHelper.bikHelper = new BIKAppHelper();

            LoadApplication(new App());
        }
    }
}
