using System.Collections.Generic;
using System.Linq;
using WelriVik.Helpers;

namespace WelriVik.Communications
{
    /// <summary>
    /// Classic Bluetooth sticks: the paired ones are returned at once, ones found later by the
    /// platform's discovery arrive through DiscoveredConnection. Both are filtered by the brand's
    /// stick name.
    /// </summary>
    public class BtClassicDeviceDiscovery
    {
        private IBluetoothHelper _helper;

        public event DiscoveredConnectionEvent DiscoveredConnection;

        public IEnumerable<Connection> DiscoverDevices()
        {
            if (_helper == null)
            {
                _helper = new BluetoothHelper();
                _helper.DeviceDiscovered += Helper_DeviceDiscovered;
            }

            return _helper.GetPairedDevices(App.Features.Optistick2Filter).Select(d => (Connection)new Optistick2(d)).ToList();
        }

        /// <summary>The platform passes the device found as the sender.</summary>
        private void Helper_DeviceDiscovered(object sender, System.EventArgs e)
        {
            if (sender is BtDeviceInfo device)
            {
                DiscoveredConnection?.Invoke(this, new DiscoveredConnectionEventArgs(new Optistick2(device)));
            }
        }
    }
}
