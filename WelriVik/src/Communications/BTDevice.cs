/*
 * Connect records whether the platform helper opened the serial link, and SendAndReceiveMessage
 * sends only while that flag holds, so nothing goes out before Connect succeeds or after
 * Disconnect. Each exchange hands the message bytes to the helper and parses the reply. Every
 * failure becomes null, and a missing reply on a link the helper no longer reports as open clears
 * the flag and raises ConnectionLost.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.Helpers;
using WelriVik.optibus;

namespace WelriVik.Communications
{
    /// <summary>
    /// A classic Bluetooth (serial port) link through the platform's IBluetoothHelper. Exchanges
    /// run one at a time; a reply that cannot be parsed counts as none.
    /// </summary>
    public class BTDevice : Connection
    {
        /// <summary>
        /// One slot: a second caller waits here until the first exchange has its reply or failure,
        /// and finally releases it on every exit.
        /// </summary>
        private readonly SemaphoreSlim _exchange = new SemaphoreSlim(1, 1);
        private IBluetoothHelper _helper;
        private bool _connected;

        public BTDevice(BtDeviceInfo device)
        {
            BtCommunicationDevice = device;
            Name = device.Name;
            Primary_Text = device.Name;
            IconSource_1 = "Composite_BT.png";
        }

        public BtDeviceInfo BtCommunicationDevice { get; }

        private IBluetoothHelper Helper => _helper ?? (_helper = new BluetoothHelper());

        /// <summary>
        /// False as soon as the helper reports the link closed, even before an exchange notices it.
        /// </summary>
        public override bool IsConnected => _connected && Helper.IsConnected();

        public async Task Connect()
        {
            _connected = await Helper.Connect(BtCommunicationDevice);
        }

        public async Task Disconnect()
        {
            _connected = false;
            await Helper.Disconnect();
        }

        public override async Task<OptiBusMessage> SendAndReceiveMessage(OptiBusMessage msg, int timeoutMs = 1000)
        {
            await _exchange.WaitAsync();
            try
            {
                if (!_connected)
                {
                    return null;
                }

                var reply = await Helper.SendAndReceiveMessage(msg.GetMessageBytes());
                if (reply == null)
                {
                    // A missing reply on a live link is only a missed answer. Clearing the flag
                    // first means later calls return null without raising ConnectionLost again.
                    if (!Helper.IsConnected())
                    {
                        _connected = false;
                        OnConnectionLost();
                    }

                    return null;
                }

                return new OptiBusMessageBuilder().BuildMessage(reply.ToList());
            }
            catch
            {
                return null;
            }
            finally
            {
                _exchange.Release();
            }
        }
    }
}
