using Android.Graphics;
using Plugin.CurrentActivity;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelriVik.Droid
{
    public class deviceHelper : IDeviceHelper
    {
        public IDeviceInfo GetDeviceInfo()
        {

            if (CrossDeviceInfo.IsSupported)
                return CrossDeviceInfo.Current;
            else
                return null;

        }

        public HardwareVersion GetModelEnum()
        {
            // Android always reports NA.
            return HardwareVersion.NA;
        }
        
        public DeviceHelper_NFC GetNFC_GraphicsData()
        {
            DeviceHelper_NFC _NFCgraphicsData;
            // Keys must match IDeviceInfo.Model exactly, and the comparison is case-sensitive. The
            // table is rebuilt on every call.
            var DictResults = new Dictionary<string, DeviceHelper_NFC>
            {
                { "SM-G930F", new DeviceHelper_NFC(false, -0.15, 0.15, 0.8,0) },
                { "SM-G900I", new DeviceHelper_NFC(false, -0.15, 0.6, 0.8,0) },
                { "Pixel 2", new DeviceHelper_NFC(false, 0, -0.05, 0.6,90) }
            }; //See below for friendly model
            
            //Now we check if we have a custom overlay.
            string friendlyModel = GetDeviceInfo().Model;//Use third-party libary to get model number (they do the parsing for us)
            if (DictResults.ContainsKey(friendlyModel))
            {
                //Get friendly model name (queue, SM-N920P)
                _NFCgraphicsData = DictResults[friendlyModel];
            }
            else
            {
                // Models not in the table get the flag set true with every value zero.
                _NFCgraphicsData = new DeviceHelper_NFC(true, 0, 0, 0,0);
            }
            return _NFCgraphicsData;

        }
    }
}
