/*
 * Ends the app by finishing the current activity and the activities below it that share its
 * affinity.
 */
using Xamarin.Forms;
using Android.Content;
using Plugin.CurrentActivity;

namespace WelriVik.Droid
{
    public class CloseApp : ICloseApp
    {
        public void CloseApplication()
        {
            CrossCurrentActivity.Current.Activity.FinishAffinity();
        }
    }
}
