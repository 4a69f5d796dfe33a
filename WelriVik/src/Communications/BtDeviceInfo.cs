namespace WelriVik.Communications
{
    /// <summary>
    /// A classic Bluetooth device as the platform reports it: name and MAC address.
    /// </summary>
    public class BtDeviceInfo
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }
}
