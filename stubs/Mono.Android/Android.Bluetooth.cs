// Stand-in for Mono.Android's Android.Bluetooth (see Java.cs): the phone's Bluetooth adapter, its bonds and classic
// (RFCOMM) sockets. The simulated world has no classic Bluetooth device, so discovery finds none and a socket never
// connects. The bonds and the names of devices are the phone's: Instrumentation keeps them (the host links them
// to the simulated radio).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    public enum State
    {
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13,
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }

    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3,
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        readonly Dictionary<string, BluetoothDevice> _devices = new Dictionary<string, BluetoothDevice>();

        internal BluetoothAdapter() { }

        public static BluetoothAdapter DefaultAdapter =>
            (Android.App.Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager)?.Adapter;

        public State State { get; private set; } = State.On;

        public bool IsEnabled => State == State.On;

        public bool IsDiscovering { get; private set; }

        public ICollection<BluetoothDevice> BondedDevices =>
            Android.App.Instrumentation.Current.BondedAddresses().Select(GetRemoteDevice).ToList();

        public bool Enable()
        {
            State = State.On;
            return true;
        }

        /// <summary>The one device object for an address "00:11:22:AA:BB:CC"; any other form throws.</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            lock (_devices)
            {
                if (!_devices.TryGetValue(address, out BluetoothDevice device))
                    _devices[address] = device = new BluetoothDevice(address);
                return device;
            }
        }

        /// <summary>Looks for classic devices; none is in range of the simulated phone.</summary>
        public bool StartDiscovery()
        {
            IsDiscovering = IsEnabled;
            return IsDiscovering;
        }

        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string address) { Address = address; }

        public string Address { get; }

        /// <summary>The name the device reports, or null for a device never seen.</summary>
        public string Name => Android.App.Instrumentation.Current.RemoteDeviceName(Address);

        public BluetoothDeviceType Type => Android.App.Instrumentation.Current.RemoteDeviceType(Address);

        public Bond BondState => Android.App.Instrumentation.Current.BondedAddresses().Contains(Address) ? Bond.Bonded : Bond.None;

        public bool CreateBond() => Android.App.Instrumentation.Current.CreateBond(Address);

        /// <summary>Hidden on Android; apps reach it through Java reflection ("removeBond").</summary>
        internal bool RemoveBond() => Android.App.Instrumentation.Current.RemoveBond(Address);

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket();
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        internal BluetoothSocket() { }

        public bool IsConnected { get; private set; }

        public Stream InputStream { get; private set; }

        public Stream OutputStream { get; private set; }

        /// <summary>No classic device listens in the simulated world, so this fails as Android does when none answers.</summary>
        public Task ConnectAsync() => Task.FromException(new IOException("read failed, socket might closed or timeout, read ret: -1"));

        public void Close()
        {
            IsConnected = false;
            InputStream = OutputStream = null;
        }
    }
}
