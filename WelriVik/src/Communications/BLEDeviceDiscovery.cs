using System;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik
{
    /// <summary>
    /// What the search page reads of the scan (adapter state, progress) and how a passing advert
    /// becomes a connection. The scan itself is in BLEConnections.cs.
    /// </summary>
    public partial class BLEDeviceDiscovery
    {
        public event Communications.DiscoveredConnectionEvent DiscoveredConnection;

        private static IAdapter Adapter => CrossBluetoothLE.Current.Adapter;

        public bool IsScanning => Adapter.IsScanning;

        /// <summary>Milliseconds a scan runs before it stops by itself.</summary>
        public int ScanTimeout => Adapter.ScanTimeout;

        public BluetoothState BLEAdapterState => CrossBluetoothLE.Current.State;

        public Task StopDiscovery()
        {
            return Adapter.StopScanningForDevicesAsync();
        }

        /// <summary>
        /// Another brand's device is listed as unsupported. Of this brand's devices, the byte
        /// before the brand says what it is: 'D' a drive with Bluetooth built in, anything else the
        /// stick.
        /// </summary>
        private static BLEDevice CreateConnection(IDevice device, string screenName, byte brand, byte checksum, byte kind)
        {
            if (brand != App.Features.BrandCode)
            {
                return new Communications.UnknownBle(device, screenName, brand, checksum);
            }

            if (kind == (byte)'D')
            {
                return new Communications.DriveBLE(device, screenName);
            }

            return new Communications.OptistickSmart(device, screenName);
        }
    }
}
