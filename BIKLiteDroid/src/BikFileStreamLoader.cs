/*
 * Opens files bundled as Android assets, through the application context, for shared code.
 */
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace BIKLite.Droid
{
    public class BikFileStreamLoader : IPlatformStreamLoader
    {
        public BikFileStreamLoader()
        {
        }

        /// <summary>
        /// Explicitly implemented, so callable only through IPlatformStreamLoader; the caller owns
        /// the returned stream.
        /// </summary>
        System.IO.Stream IPlatformStreamLoader.GetStreamForFile(string filename)
        {
            var context = global::Android.App.Application.Context;
            var assets = context.Assets;
            return assets.Open(filename);
        }
    }
}
