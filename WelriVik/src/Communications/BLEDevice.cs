using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.optibus;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// The connection side of a BLE device: connect and disconnect, the message queue in front of
    /// Request, the signal strength and the PIN change. The exchange itself is in BleComms.cs.
    /// </summary>
    public partial class BLEDevice
    {
        private static readonly Guid DeviceInformationService = Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb");
        private static readonly Guid FirmwareRevision = Guid.Parse("00002a26-0000-1000-8000-00805f9b34fb");

        private MessageQueue queue;
        private bool closing;
        private bool lostHandlerAttached;
        private Task rssiTask;

        protected BLEDevice(IDevice device, string name) : this(device)
        {
            Name = name;
            Primary_Text = name;
        }

        private static IAdapter Adapter => CrossBluetoothLE.Current.Adapter;

        public IDevice BLECommunicationDevice => device;

        public override bool IsConnected => character != null && device.State == DeviceState.Connected;

        /// <summary>Version of the Bluetooth chip's firmware; -1 when it could not be read.</summary>
        public double BlueToothChipFirmwareVersion { get; private set; } = -1;

        /// <summary>Last RSSI read; 0 means none yet.</summary>
        public int SignalStrength { get; private set; }

        public bool HasSignalStrength => SignalStrength != 0;

        /// <summary>Raised with each RSSI read, the value boxed as sender.</summary>
        public event EventHandler UpdateRSSI;

        public bool RssiTaskRun { get; private set; }

        /// <summary>
        /// Connects, sets up the link (MTU, the UART characteristic, notifications) and starts the
        /// message queue. A refused pairing throws DeviceConnectionException, a cancel
        /// TaskCanceledException; a link that cannot be set up leaves IsConnected false.
        /// </summary>
        public async Task Connect(CancellationToken cancellationToken = default)
        {
            closing = false;
            if (!lostHandlerAttached)
            {
                Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
                lostHandlerAttached = true;
            }

            await Adapter.ConnectToDeviceAsync(device, new ConnectParameters(), cancellationToken);
            await SetupDevice();
            BlueToothChipFirmwareVersion = await ReadChipFirmwareVersion();

            queue = new MessageQueue { Connection = this };
            queue.Enqueue(new QueueStartMessage());
            RSSITimerControl(true);
        }

        public async Task Disconnect()
        {
            closing = true;
            RSSITimerControl(false);
            queue?.Enqueue(new QueueStopMessage());
            queue = null;
            ReleaseCharacteristic();

            try
            {
                await Adapter.DisconnectDeviceAsync(device);
            }
            catch
            {
            }
        }

        /// <summary>Stops listening to the characteristic and drops it, so IsConnected is false.</summary>
        private void ReleaseCharacteristic()
        {
            if (character != null)
            {
                character.ValueUpdated -= Character_ValueUpdated;
                character = null;
            }
        }

        /// <summary>The link is about to end on purpose (a restart): its end is not reported as lost.</summary>
        protected void ExpectLinkToEnd()
        {
            closing = true;
        }

        private void Adapter_DeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (e.Device != device || closing)
            {
                return;
            }

            // The link is over: the next Connect listens again, so a later loss is reported once.
            Adapter.DeviceConnectionLost -= Adapter_DeviceConnectionLost;
            lostHandlerAttached = false;
            // Later sends find no characteristic and return null at once.
            character = null;
            RSSITimerControl(false);
            OnConnectionLost();
        }

        private async Task<double> ReadChipFirmwareVersion()
        {
            try
            {
                var service = await device.GetServiceAsync(DeviceInformationService);
                var revision = service == null ? null : await service.GetCharacteristicAsync(FirmwareRevision);
                if (revision != null)
                {
                    var text = Encoding.ASCII.GetString(await revision.ReadAsync()).Trim('\0', ' ');
                    if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var version))
                    {
                        return version;
                    }
                }
            }
            catch
            {
            }

            return -1;
        }

        /// <summary>
        /// Messages go through the queue one at a time, so overlapping callers never complete each
        /// other's waits. Null when the link is closed.
        /// </summary>
        public override async Task<OptiBusMessage> SendAndReceiveMessage(OptiBusMessage msg, int timeoutMs = 1000)
        {
            var messageQueue = queue;
            if (messageQueue == null)
            {
                return null;
            }

            var done = new TaskCompletionSource<OptibusQueueResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!messageQueue.Enqueue(new OptibusQueueMessage(done, msg, timeoutMs)))
            {
                return null;
            }

            return (await done.Task).Msg;
        }

        /// <summary>Starts or stops the once-a-second RSSI poll.</summary>
        public void RSSITimerControl(bool run)
        {
            RssiTaskRun = run;
            if (run && (rssiTask == null || rssiTask.IsCompleted))
            {
                rssiTask = RssiChecker.Run(this);
            }
        }

        internal void RssiUpdated(int rssi)
        {
            SignalStrength = rssi;
            OnPropertyChanged(nameof(SignalStrength));
            OnPropertyChanged(nameof(HasSignalStrength));
            UpdateRSSI?.Invoke(rssi, EventArgs.Empty);
        }

        /// <summary>
        /// Asks for a new six-digit PIN and sends it to the device at the address (255 for the
        /// stick). An empty PIN removes it where allowed. True when the device took it; the new
        /// PIN is used from the device's next restart, and the phone's pairing must then be renewed.
        /// </summary>
        public async Task<bool> ChangePairingCode_Async(Page page, int address, bool isDrive, bool allowRemovePin)
        {
            var config = new PromptConfig()
                .SetTitle(Resource.OptistickSettings_setPinCode.Trim())
                .SetMessage(Resource.PinPadPrompt)
                .SetMaxLength(6)
                .SetOkText(Resource.Generic_OkString)
                .SetCancelText(Resource.Generic_CancelString);
            var result = await UserDialogs.Instance.PromptAsync(config);
            if (!result.Ok)
            {
                return false;
            }

            var pin = (result.Text ?? "").Trim();
            bool remove = allowRemovePin && pin.Length == 0;
            if (!remove && (pin.Length != 6 || !pin.All(char.IsDigit)))
            {
                await page.DisplayAlert(Resource.Generic_ErrorString, Resource.Error_WrongPin, Resource.Generic_OkString);
                return false;
            }

            var message = new OptiBusMessageBuilder().SetBLEPinCode(address, remove ? 0 : int.Parse(pin), pin.Length);
            return await SendAndReceiveMessage(message, 1000) is OptibusSetBlePinCodeReply;
        }
    }
}
