/*
 * Declares the platform Bluetooth contract: pairing and bond queries, connect and disconnect, a
 * send-and-receive exchange of bytes, adapter and location checks, unpairing by Guid, and a
 * device-discovered event.
 */
using WelriVik.Communications;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.Screens;
using System;
using System.Threading.Tasks;

namespace WelriVik.Helpers
{
    public interface IBluetoothHelper
    {
        string Mac(object NativeDevice);
        bool enableBT();
        BtDeviceInfo[] GetPairedDevices(string Filter);
        Task<byte[]> SendAndReceiveMessage(byte[] BytesToSend);
        Task<bool> Connect(BtDeviceInfo Device);
        Task<bool> Disconnect();
        bool IsConnected();
        bool IsBTAdapterOn();
        BtStatusEnum GetBTStatus(object NativeDevice);
        event EventHandler DeviceDiscovered;
        bool IsLocationTurnedOn();
        bool UnPair(Guid deviceToUnPair);
    }
}
