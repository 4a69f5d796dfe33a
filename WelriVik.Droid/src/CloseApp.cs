/*
 * Closes the app by calling FinishAffinity on the current activity, obtained through the
 * CurrentActivity plugin, which also finishes the activities beneath it in the task that share its
 * affinity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using WelriVik.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.CloseApp))]

namespace WelriVik.Droid
{
    public class CloseApp : ICloseApp
    {
        public void CloseApplication()
        {
            var Activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            Activity.FinishAffinity();
        }
    }
}
