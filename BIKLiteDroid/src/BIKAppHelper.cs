/*
 * Supplies the app version from the executing assembly, cut to its major and minor parts.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Reflection;

namespace BIKLite.Droid
{
    public class BIKAppHelper : IPlatformBIKAppHelper
    {
        public BIKAppHelper()
        {
        }

        public string GetAppVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.Major.ToString() + "." + version.Minor.ToString();
        }
    }
}
