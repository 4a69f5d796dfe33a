using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using WelriVik.Communications;
using WelriVik.Screens;

using Xamarin.Forms;

namespace WelriVik.Helpers
    {
    /// <summary>
    /// Returns the target device helper as specified at the app level
    /// </summary>
    public class deviceHelper : IDeviceHelper
        {
        /// <summary>
        /// Resolved once per wrapper; every member forwards to this platform implementation without
        /// a null check, so one must be registered.
        /// </summary>
        IDeviceHelper helper = DependencyService.Get<IDeviceHelper>();

        public IDeviceInfo GetDeviceInfo()
            {
            return helper.GetDeviceInfo();
            }

        //  1  - OptiStick Series 1 - without NFC
        //  2  - OptiStick Series 2 - Base model (Nokia)
        //  3  - OptiStick Series 2 New - Base model (Nokia)
        //  4  - OptiStick Series 2 New - Base model (Lenovo)
        //  5  - OptiStick Series 2 New - Drive Support Studio with Keyboard
        //  6  - OptiStick Series 2 New - Drive Support Studio
        public HardwareVersion GetModelEnum()
            {
            return helper.GetModelEnum();
            }

        /// <summary>
        ///  Returns the image and icons to display for the NFC tapping screen
        /// </summary>
        /// <returns></returns>
        public DeviceHelper_NFC GetNFC_GraphicsData()
            {
            // The graphics come entirely from the platform implementation, so each device type
            // supplies its own image and icons.
            return helper.GetNFC_GraphicsData();
            }
        }
    }
