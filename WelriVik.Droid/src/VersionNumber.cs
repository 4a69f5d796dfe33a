using Android.Content;
using WelriVik.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.VersionNumber))]

namespace WelriVik.Droid
{
    /// <summary>
    /// The app's version as its package declares it (versionName in the manifest).
    /// </summary>
    public class VersionNumber : IVersionNumber
    {
        public string version
        {
            get
            {
                Context context = Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }
    }
}
