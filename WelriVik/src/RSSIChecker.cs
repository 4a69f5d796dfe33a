using System;
using System.Threading.Tasks;
using System.ComponentModel;

using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik
{
    /// <summary>
    /// Background Thread to update a BLE device's RSSI value every second
    /// </summary>
    public class RssiChecker : INotifyPropertyChanged  // this has to be static we only want 1 rssi returned
    {


        private static IDevice _deviceUsed;

        private static bool _Busy;

        public static event EventHandler UpdateRSSI;


        public RssiChecker()
        {

        }


        /// <summary>
        /// Polls a single device once a second until its polling is switched off; exceptions only
        /// delay the next poll.
        /// </summary>
        public static async Task Run(BLEDevice device)
        {
            while (device.RssiTaskRun)
            {
                try
                {
                    if (device.RssiTaskRun)
                    {
                        Busy = true;

                        await device.BLECommunicationDevice.UpdateRssiAsync();

                        DeviceUsed = device.BLECommunicationDevice;

                        device.RssiUpdated(device.BLECommunicationDevice.Rssi);
                    }

                    Busy = false;
                    await Task.Delay(1000);
                }
                catch
                {
                    await Task.Delay(1000);
                }
            }
        }

        private static IDevice DeviceUsed
        {
            get => _deviceUsed;

            set
            {
                _deviceUsed = value;
                // Setting the device raises UpdateRSSI, with the RSSI value passed as the sender.
                OnRSSIUpdated(DeviceUsed.Rssi, new EventArgs());
            }
        }



        protected static void OnRSSIUpdated(int RSSI, EventArgs eventarg)
        {
            UpdateRSSI?.Invoke(RSSI, eventarg);
        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static bool Busy
        {
            get
            {
                return _Busy;
            }
            set
            {
                _Busy = value;
            }
        }



    }
}
