/*
 * Opens the Android system settings screens for location, NFC and Bluetooth by starting an intent
 * with the matching settings action from the current activity.
 */
using Android.Content;
using WelriVik.Helpers;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.SettingsService))]

namespace WelriVik.Droid
{
    public class SettingsService : ISettingsService
    {
        public void OpenLocationSettings()
        {
            StartActivity(Android.Provider.Settings.ActionLocationSourceSettings);
        }

        public void OpenNfcSettings()
        {
            // If no installed activity handles this action, StartActivity throws
            // ActivityNotFoundException, which nothing here catches.
            StartActivity(Android.Provider.Settings.ActionNfcSettings);
        }
        public void OpenBluetoothSettings()
        {
            StartActivity(Android.Provider.Settings.ActionBluetoothSettings);
        }

        /// <summary>
        /// The intent carries only the action string, with no data or extras.
        /// </summary>
        private static void StartActivity(string intentId)
        {
            // Needs a current activity from CrossCurrentActivity, or the call throws.
            CrossCurrentActivity.Current.Activity.StartActivity(new Intent(intentId));
        }
    }
}
