/*
 * Shows the shared AdMobControl on Android as a native banner ad view, which is built, configured
 * and given its first ad request once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BIKLite;
using BIKLite.Droid;
using Android.Gms.Ads;

[assembly: ExportRenderer(typeof(AdMobControl), typeof(AdMobRenderer))]
namespace BIKLite.Droid
{
    public class AdMobRenderer : ViewRenderer<AdMobControl, AdView>
    {
        public AdMobRenderer()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobControl> e)
        {
            base.OnElementChanged(e);

            // Control is null only until SetNativeControl runs, so later element changes keep the
            // existing banner instead of loading again.
            if (this.Control == null)
            {
                var adView = new AdView(Forms.Context);
                adView.AdSize = AdSize.Banner;
                adView.AdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
                var requestbuilder = new AdRequest.Builder();

                adView.LoadAd(requestbuilder.Build());

                SetNativeControl(adView);
            }
        }
    }
}
