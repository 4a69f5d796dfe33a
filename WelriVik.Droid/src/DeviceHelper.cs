/*
 * Supplies device info through the DeviceInfo plugin, a fixed Android_Generic hardware version,
 * and NFC graphics settings looked up by the device's model string.
 */
using WelriVik.Helpers;
using WelriVik.Screens;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using System.Collections.Generic;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.deviceHelper))]

namespace WelriVik.Droid
{
    public class deviceHelper : IDeviceHelper
    {
        public IDeviceInfo GetDeviceInfo()
        {
            if (CrossDeviceInfo.IsSupported)
            {
                return CrossDeviceInfo.Current;
            }
            else
            {
                // Returns null when the plugin is unsupported on this device.
                return null;
            }
        }

        public HardwareVersion GetModelEnum()
        {
            return HardwareVersion.Android_Generic;
        }


        public DeviceHelper_NFC GetNFC_GraphicsData()
        {
            Dictionary<string, DeviceHelper_NFC> temp = new Dictionary<string, DeviceHelper_NFC>();

            temp.Add("SM-G930F", new DeviceHelper_NFC(false, -0.15, 0.15, 0.80, 0, false, false));//0.8 default
            temp.Add("SM-G900I", new DeviceHelper_NFC(false, -0.15, 0.60, 0.80, 0, false, false));//0.8 default
            temp.Add("Pixel 2", new DeviceHelper_NFC(false, 0, -0.05, 0.6, 90, false, false));//rotated

            // If GetDeviceInfo returned null, reading Model throws NullReferenceException.
            var model = GetDeviceInfo().Model;
            // The model must match exactly, since the default Dictionary comparer is
            // case-sensitive. Any other model gets the instance whose first argument is true,
            // which the trailing comment marks as the defaults.
            return temp.ContainsKey(model) ? temp[model] : new DeviceHelper_NFC(true, 0, 0, 0, 0, false, false) ;//use defaults.
        }
    }
}
