using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik.Communications
{
    /// <summary>
    /// A drive with Bluetooth built in, reached directly instead of through a stick.
    /// </summary>
    public class DriveBLE : BLEDevice
    {
        public DriveBLE(IDevice device, string name) : base(device, name)
        {
            IconSource_1 = "Composite_GenDrive.png";
        }

        /// <summary>The PIN can be changed over an open link whose chip reported its firmware.</summary>
        public bool IsChangingPinCodesAllowed()
        {
            return IsConnected && BlueToothChipFirmwareVersion >= 0;
        }
    }
}
