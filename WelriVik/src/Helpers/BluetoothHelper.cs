/*
 * Wraps the platform Bluetooth implementation registered with Xamarin.Forms DependencyService
 * behind the same IBluetoothHelper interface, so shared code can create it directly. Each method
 * passes its arguments to that implementation and returns its result unchanged. The discovery
 * event is re-raised to this object's own subscribers.
 */
using WelriVik.Communications;
using WelriVik.Screens;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    /// <summary>
    /// Returns the target BT helper as specified at the app level
    /// </summary>
    class BluetoothHelper: IBluetoothHelper
        {
        /// <summary>
        /// This is resolved in a field initializer, which runs before the constructor body, so the
        /// constructor's subscription already has an instance to attach to.
        /// </summary>
        IBluetoothHelper bluetoothHelper = DependencyService.Get<IBluetoothHelper>();

        public event EventHandler DeviceDiscovered;

        public BluetoothHelper()
            {
            //  Make an internal relay of the event
            bluetoothHelper.DeviceDiscovered += BluetoothHelper_DeviceDiscovered;
            }

        /// <summary>
        /// The original sender and arguments are passed through, so subscribers see the platform
        /// object as the sender rather than this wrapper.
        /// </summary>
        private void BluetoothHelper_DeviceDiscovered(object sender, EventArgs e)
            {
            //   Redirect the event to the consumers - we could just connect the event helper directly but this may be handy in future
            DeviceDiscovered?.Invoke(sender, e);
            }

        public bool IsLocationTurnedOn()
            {
            return bluetoothHelper.IsLocationTurnedOn();
            }

        /// <summary>
        /// The platform task is returned as it is, so awaiting it and handling any exceptions are
        /// left to the caller.
        /// </summary>
        public Task<bool> Connect(BtDeviceInfo Device)
            {
            return bluetoothHelper.Connect(Device);
            }

        public Task<bool> Disconnect()
            {
            return bluetoothHelper.Disconnect();
            }

        public bool enableBT()
            {
            return bluetoothHelper.enableBT();
            }

        public BtDeviceInfo[] GetPairedDevices(string Filter)
            {
            return bluetoothHelper.GetPairedDevices(Filter);
            }

        public bool IsBTAdapterOn()
            {
            return bluetoothHelper.IsBTAdapterOn();
            }

        public bool IsConnected()
            {
            return bluetoothHelper.IsConnected();
            }

        public string Mac(object NativeDevice)
            {
            return bluetoothHelper.Mac(NativeDevice);
            }

        /// <summary>
        /// The reply bytes come straight from the platform task; no framing or checking is added
        /// here.
        /// </summary>
        public Task<byte[]> SendAndReceiveMessage(byte[] BytesToSend)
            {
            return bluetoothHelper.SendAndReceiveMessage(BytesToSend);
            }

        public BtStatusEnum GetBTStatus(object NativeDevice)
            {
            return bluetoothHelper.GetBTStatus(NativeDevice);
            }

        public bool UnPair(Guid deviceToUnPair)
            {
            return bluetoothHelper.UnPair(deviceToUnPair);
            }
        }
    }
