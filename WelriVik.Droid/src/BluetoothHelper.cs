/*
 * Gives the shared app access to Android Bluetooth Classic and is registered as its
 * IBluetoothHelper dependency. It lists bonded devices, runs discovery, opens an RFCOMM socket,
 * exchanges request/reply messages, and reads adapter, bond and location state. Connect must run
 * before SendAndReceiveMessage, because it creates the socket and both streams used there.
 * GetPairedDevices saves a name filter and starts discovery; the static
 * BluetoothDeviceReceiver.DeviceFound event then feeds BluetoothDeviceReceiver_DeviceFound, which
 * applies the same filter and raises DeviceDiscovered. SendAndReceiveMessage and IsMessageComplete
 * share the DriveReply field, which IsMessageComplete rewrites in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using NLog;
using WelriVik.Communications;
using Java.Util;
using WelriVik.Helpers;
using WelriVik.Screens;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.BluetoothHelper))]

namespace WelriVik.Droid
{
    class BluetoothHelper : IBluetoothHelper
    {
        /// <summary>
        /// Null when no BluetoothManager is returned; the methods that use it dereference it
        /// without a check.
        /// </summary>
        private readonly BluetoothAdapter BTAdapter;
        private BluetoothDevice _selectedDevice;
        private BluetoothSocket _btSocket;
        private Stream _readStream;
        private Stream _writeStream;
        /// <summary>
        /// Service record UUID passed to CreateRfcommSocketToServiceRecord in Connect.
        /// </summary>
        private readonly UUID _serialPortUuid = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Name filter saved by GetPairedDevices and applied again to devices found later by
        /// discovery.
        /// </summary>
        private string OptistickNameFilter = "";
        /// <summary>
        /// Reply text built up by SendAndReceiveMessage and cut down by IsMessageComplete to the
        /// trimmed message.
        /// </summary>
        private string DriveReply = "";

        public BluetoothHelper()
        {
            var manager = Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager;
            BTAdapter = manager?.Adapter;
        }

        /// <summary>
        /// Returns false when no device is resolved or when the attempt leaves the socket
        /// unconnected. Exceptions from ConnectAsync are absorbed, so the result rests only on
        /// IsConnected. On success the socket's streams are stored for SendAndReceiveMessage.
        /// </summary>
        public async Task<bool> Connect(BtDeviceInfo device)
        {
            _selectedDevice = GetDevice(device);
            if (_selectedDevice == null) { return false; }
            var bd = _selectedDevice.BondState;
            // Every call replaces _btSocket with a new socket.
            _btSocket = _selectedDevice.CreateRfcommSocketToServiceRecord(_serialPortUuid);
            if (_btSocket.IsConnected) return true;
            try
            {
                await _btSocket.ConnectAsync();
            }
            catch (Exception e)
            {
            }
            if (!_btSocket.IsConnected) return false;
            _readStream = _btSocket.InputStream;
            _writeStream = _btSocket.OutputStream;
            return true;
        }
        /// <summary>
        /// Returns true when there is no socket or it is already closed; otherwise it closes the
        /// socket, ignores any exception, and reports whether the socket is now disconnected.
        /// </summary>
        public async Task<bool> Disconnect()
        {
            if (_btSocket == null) return true;
            if (!_btSocket.IsConnected) return true;
            try
            {
                _btSocket.Close();
            }
            catch { }
            return !_btSocket.IsConnected;
        }
        [Obsolete("Not allowed in version 33...")]
        public bool enableBT()
        {

            // Enable only requests the change, so IsEnabled read straight afterwards may still be
            // false.
            BTAdapter.Enable();

            return BTAdapter.IsEnabled;
        }
        /// <summary>
        /// A match needs both name and address to be equal, and the last matching bonded device
        /// wins. With no match, the adapter builds a device from the address alone, so an unbonded
        /// address still yields a device.
        /// </summary>
        private BluetoothDevice GetDevice(BtDeviceInfo Device)
        {
            BluetoothDevice found = null;

            foreach (var d in BTAdapter.BondedDevices)
            {
                if (d.Name == Device.Name && d.Address == Device.Address)
                {
                    found = d;
                }
            }

            return found ?? BTAdapter.GetRemoteDevice(Device.Address);
        }




        /// <summary>
        /// Cancels any running discovery and returns the bonded Classic devices whose name contains
        /// Filter, or all of them when Filter is "". It then starts a new discovery, whose results
        /// arrive later through DeviceDiscovered rather than in the returned array.
        /// </summary>
        public BtDeviceInfo[] GetPairedDevices(string Filter = "")
        {
            if (BTAdapter.IsDiscovering) { BTAdapter.CancelDiscovery(); }
            OptistickNameFilter = Filter;
            List<BtDeviceInfo> found = new List<BtDeviceInfo>();

            var pairedDevices = BTAdapter.BondedDevices;

            foreach (var device in pairedDevices)
            {
                if (device.Type == BluetoothDeviceType.Classic)
                {
                    var devInfo = new BtDeviceInfo { Name = device.Name, Address = device.Address };
                    // A null Filter takes this branch, and string.Contains then throws
                    // ArgumentNullException.
                    if (Filter != "")
                    {
                        if (device.Name.Contains(Filter)) { found.Add(devInfo); }
                    }
                    else
                    {
                        found.Add(devInfo);
                    }
                }
            }
            // The handler is removed before it is added, so repeated calls keep one subscription.
            BluetoothDeviceReceiver.DeviceFound -= BluetoothDeviceReceiver_DeviceFound;
            BluetoothDeviceReceiver.DeviceFound += BluetoothDeviceReceiver_DeviceFound;
            BTAdapter.StartDiscovery();
            return found.ToArray();
        }
        public event EventHandler DeviceDiscovered;

        /// <summary>
        /// The sender is the BluetoothDevice passed on by BluetoothDeviceReceiver. Devices with no
        /// name, devices that are not Classic, and devices whose name misses the saved filter are
        /// dropped. The raised event's sender is a BtDeviceInfo.
        /// </summary>
        private void BluetoothDeviceReceiver_DeviceFound(object sender, EventArgs e)
        {
            var device = sender as BluetoothDevice;
            if (device == null) return;
            if (string.IsNullOrEmpty(device.Name)) return;
            if (device.Type != BluetoothDeviceType.Classic) return;
            if (!string.IsNullOrEmpty(OptistickNameFilter))
            {
                if (!device.Name.Contains(OptistickNameFilter)) return;
            }


            var devInfo = new BtDeviceInfo { Name = device.Name, Address = device.Address };

            DeviceDiscovered?.Invoke(devInfo, new EventArgs());
        }

        /// <summary>
        /// Strips the colons and keeps the last four hex digits; for example "AA:BB:CC:DD:EE:FF"
        /// becomes "AABBCCDDEEFF" and then "EEFF".
        /// </summary>
        public string Mac(object NativeDevice)
        {
            var DevIDD = (BluetoothDevice)NativeDevice;
            var Mac = DevIDD.Address;
            Mac = Mac.Replace(":", "");
            Mac = Mac.Substring(Mac.Length - 4);
            return Mac;
        }
        /// <summary>
        /// Writes the request, then polls at most five times. A poll with no data waits 50 ms,
        /// while a read that leaves the reply incomplete counts as a poll without waiting. It
        /// returns the UTF-8 bytes of the trimmed reply, or null when the socket is down, no
        /// complete reply arrives within the polls, or an exception occurs. _btSocket stays null
        /// until Connect has run.
        /// </summary>
        public async Task<byte[]> SendAndReceiveMessage(byte[] BytesToSend)
        {
            if (!_btSocket.IsConnected) return null;
            byte[] returnBytes = null;
            int counter = 0;
            bool isError = false;
            try
            {

                DriveReply = "";

                _writeStream.Write(BytesToSend, 0, BytesToSend.Length);
                var readBuffer = new byte[512];
                while (counter < 5)
                {
                    if (_readStream.IsDataAvailable())
                    {
                        var len = _readStream.Read(readBuffer, 0, readBuffer.Length);
                        DriveReply += Encoding.UTF8.GetString(readBuffer, 0, len);
                        // IsMessageComplete also replaces DriveReply with the trimmed reply, and
                        // that trimmed text is what gets encoded next.
                        if (!IsMessageComplete(DriveReply)) { counter++; continue; }
                        returnBytes = Encoding.UTF8.GetBytes(DriveReply);
                        break;
                    }
                    await Task.Delay(50);
                    counter++;
                }

            }
            catch (Exception e)
            {
                isError = true;
            }
            // After three or more polls, or after an error, leftover input is read and thrown away
            // so it cannot prefix the next reply. A complete reply on the first poll leaves
            // counter at 0, so nothing is drained.
            if (counter > 2 | isError)
            {
                var drainBuffer = new byte[512];
                try { while (_readStream.IsDataAvailable()) { _readStream.Read(drainBuffer, 0, drainBuffer.Length); } }
                catch { }
            }
            return returnBytes;
        }

        /// <summary>
        /// True only when SdkInt is below M, so API level 23 itself gives false.
        /// </summary>
        private bool isAndroid23OrLess
        {
            get
            {
                return Build.VERSION.SdkInt < BuildVersionCodes.M;//android 6
            }
        }

        /// <summary>
        /// True only when SdkInt is below P, so API level 28 itself gives false.
        /// </summary>
        private bool isAndroid28OrLess
        {
            get
            {
                return Build.VERSION.SdkInt < BuildVersionCodes.P;//android 9
            }
        }

        /// <summary>
        /// Below M this returns true without checking. From M onward the network provider must be
        /// enabled too.
        /// </summary>
        public bool IsLocationTurnedOn()
        {
            if (isAndroid23OrLess) return true;
            var locMgr = Application.Context.GetSystemService(Context.LocationService) as LocationManager;

            bool isNetworkProviderEnabled = false;
            bool isLocationEnabled = false;
            try
            {
                // Below P the overall location switch is not read and counts as on. Any exception,
                // including one from a null locMgr, leaves the flag false and makes the result
                // false.
                isLocationEnabled = isAndroid28OrLess || locMgr.IsLocationEnabled;
            }
            catch (Exception)
            {
            }


            try
            {
                isNetworkProviderEnabled = locMgr.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch (Exception)
            {
            }


            return isNetworkProviderEnabled && isLocationEnabled;
        }

        /// <summary>
        /// Converts the Guid to a MAC with MacFromUuid and looks it up among the bonded devices by
        /// exact, case-sensitive string equality. Guid.Empty or no match gives false.
        /// </summary>
        public bool UnPair(Guid deviceToUnPair)
        {
            if (deviceToUnPair == Guid.Empty) { return false; }

            try
            {
                string mac = MacFromUuid(deviceToUnPair);
                var btManager = Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager;
                BluetoothAdapter adapter = btManager?.Adapter;
                ICollection<BluetoothDevice> cc = adapter.BondedDevices;

                foreach (var c in cc)
                {
                    if (c.Address == mac)
                    {
                        UnpairDevice(c);
                        // Returns true as soon as a match is found, whether or not removeBond
                        // succeeded, because UnpairDevice discards its errors.
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Calls the Java method removeBond on the device through Java reflection; any exception is
        /// discarded.
        /// </summary>
        private void UnpairDevice(BluetoothDevice device)
        {
            if (device == null) { return; }
            try
            {
                Java.Lang.Reflect.Method method = device.Class.GetMethod("removeBond", null);
                method.Invoke(device, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes bytes 10 to 15 of ToByteArray, which are the last group of the Guid in written
        /// order, as uppercase hex. For example, ...-001122334455 gives "00:11:22:33:44:55".
        /// </summary>
        private static string MacFromUuid(Guid uuid)
        {
            try
            {
                var u = uuid.ToByteArray();
                return
                    $"{u[10]:X2}:{u[11]:X2}:{u[12]:X2}:{u[13]:X2}:{u[14]:X2}:{u[15]:X2}";
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Supplied MAC within GUID cannot be parsed", e);
            }
        }
        /// <summary>
        /// Returns true once the text contains one of the markers %, ',', ':' or S and also a "\r".
        /// As a side effect it stores the trimmed reply in DriveReply.
        /// </summary>
        private bool IsMessageComplete(string fromDrive)
        {

            if (fromDrive.Length <= 0) { return false; }
            //Find message start character in message (%, ',', : or S)
            int indexPolling = fromDrive.IndexOf("%", StringComparison.Ordinal);
            int indexBytesRead = fromDrive.IndexOf(",", StringComparison.Ordinal);
            int indexDownload = fromDrive.IndexOf(":", StringComparison.Ordinal);
            int indexEpr = fromDrive.IndexOf("S", StringComparison.Ordinal);
            int firstIndex = -1;
            firstIndex = indexPolling;
            // Math.Max picks the latest of the four first positions. For example, "a,b%x\r" gives
            // ',' at 1 and '%' at 3, so the text is cut to "%x\r".
            firstIndex = Math.Max(firstIndex, indexBytesRead);
            firstIndex = Math.Max(firstIndex, indexDownload);
            firstIndex = Math.Max(firstIndex, indexEpr);

            bool startFound = false;
            bool endFound = false;
            if (firstIndex != -1)
            {
                fromDrive = fromDrive.Substring(firstIndex);
                DriveReply = "";
                startFound = true;
            }
            // DriveReply takes the text even when no marker is found, so the next read in
            // SendAndReceiveMessage appends to it.
            DriveReply = fromDrive;

            // first get rid of any space at the end..  == \r
            int indexOfEnd = DriveReply.IndexOf("\r", StringComparison.Ordinal);
            // With no "\r" yet the reply counts as incomplete, and the caller goes on reading.
            if (indexOfEnd == -1) { return false; }
            try
            {
                // Drops everything after the first "\r"; for example "%12\r\nxx" becomes "%12\r".
                if (DriveReply.Length != indexOfEnd + 1)
                {
                    DriveReply = DriveReply.Remove(indexOfEnd + 1);
                }


                //Try to get rid of anything that does not belong sitting a the beginning...
                //we can have corruption  eg C:1,%,11,S.485...0CF8
                indexPolling = DriveReply.LastIndexOf("%", StringComparison.Ordinal);
                indexBytesRead = DriveReply.LastIndexOf(",", StringComparison.Ordinal);
                indexDownload = DriveReply.LastIndexOf(":", StringComparison.Ordinal);
                indexEpr = DriveReply.LastIndexOf("S", StringComparison.Ordinal);
                firstIndex = -1;
                firstIndex = indexPolling;
                firstIndex = Math.Max(firstIndex, indexBytesRead);
                firstIndex = Math.Max(firstIndex, indexDownload);
                firstIndex = Math.Max(firstIndex, indexEpr);

                // A second cut happens only when the last marker is past position 0; for example
                // "%1,2\r" becomes ",2\r".
                if (firstIndex > 0)
                {
                    DriveReply = DriveReply.Substring(firstIndex);
                }


                endFound = true;
            }
            catch (Exception) { }
            // endFound stays false only if the trimming above threw, so the result mainly depends
            // on whether a marker was found.
            return startFound && endFound;
        }


        /// <summary>
        /// False until Connect has created a socket.
        /// </summary>
        public bool IsConnected()
        {
            var _connected = false;
            if (_btSocket != null)
            {
                _connected = _btSocket.IsConnected;
            }

            return _connected;
        }

        /// <summary>
        /// Requires both the enabled flag and the On state, so an adapter that is still turning on
        /// counts as off.
        /// </summary>
        public bool IsBTAdapterOn()
        {
            return BTAdapter.IsEnabled && BTAdapter.State == Android.Bluetooth.State.On;
        }

        /// <summary>
        /// A null value or any non-BluetoothDevice gives Invalid, as does any unlisted bond state.
        /// </summary>
        public BtStatusEnum GetBTStatus(object NativeDevice)
        {
            var devIDD = NativeDevice as BluetoothDevice;
            if (devIDD == null) { return BtStatusEnum.Invalid; }

            switch (devIDD.BondState)
            {
                case Bond.Bonded:
                    return BtStatusEnum.Bonded;
                case Bond.Bonding:
                    return BtStatusEnum.Bonding;
                case Bond.None:
                    return BtStatusEnum.None;
                default:
                    return BtStatusEnum.Invalid;
            }
        }
    }

    /// <summary>
    /// Because DeviceFound is static, a found-device broadcast to any instance reaches every
    /// subscriber.
    /// </summary>
    class BluetoothDeviceReceiver : BroadcastReceiver
    {
        public static event EventHandler DeviceFound;

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            if (action != BluetoothDevice.ActionFound) return;
            var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
            // The device is passed as the event sender, which is where
            // BluetoothDeviceReceiver_DeviceFound reads it.
            DeviceFound?.Invoke(device, EventArgs.Empty);
        }

    }

    /// <summary>
    /// Answers each pairing request broadcast by starting and cancelling discovery, then calling
    /// CreateBond on the requesting device.
    /// </summary>
    class incomingPairRequestReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            if (!BluetoothDevice.ActionPairingRequest.Equals(action)) return;
            var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
            FeintBluetoothDeviceDiscovery();
            device.CreateBond();
        }

        /// <summary>
        /// Starts discovery and cancels it straight away on the default adapter; a null adapter
        /// throws here.
        /// </summary>
        private static void FeintBluetoothDeviceDiscovery()
        {

            var manager = Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager;
            BluetoothAdapter adapter = manager?.Adapter;
            adapter.StartDiscovery();
            adapter.CancelDiscovery();

        }


    }
}
