using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik.Communications
{
    /// <summary>
    /// A device that advertises in the right form but for another brand; it is listed and
    /// refused on connect.
    /// </summary>
    public class UnknownBle : BLEDevice
    {
        public UnknownBle(IDevice device, string name, byte brandCode, byte checksum) : base(device, name)
        {
            BrandCode = brandCode;
            Checksum = checksum;
        }

        public byte BrandCode { get; }

        public byte Checksum { get; }
    }
}
