/*
 * Forwards requests to open the location, NFC and Bluetooth settings screens to the platform
 * ISettingsService implementation resolved from DependencyService when this object is created.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik.Helpers
{

    public class SettingsService : ISettingsService
    {
        private readonly ISettingsService _settingsService = DependencyService.Get<ISettingsService>();

        public void OpenLocationSettings()
        {
            _settingsService.OpenLocationSettings();
        }

        public void OpenNfcSettings()
        {
            _settingsService.OpenNfcSettings();
        }

        public void OpenBluetoothSettings()
        {
            _settingsService.OpenBluetoothSettings();
        }
    }
}
