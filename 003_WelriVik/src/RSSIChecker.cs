using System;
using System.Threading.Tasks;
using System.ComponentModel;

using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik
{
    /// <summary>
    /// Background Thread to update drive RSSI value every second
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
        /// Polls a single device once a second until the app ends; exceptions only delay the next
        /// poll.
        /// </summary>
        public static async Task Run(BTDevice device)
        {
            while (true)
            {
                try
                {
                    if (device.RssiTaskRun)
                    {
                        Busy = true;

                        await device.Device.UpdateRssiAsync();

                        App.PrintDebug("RSSI: " + device.Device.Rssi);

                        DeviceUsed = device.Device;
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

        /// <summary>
        /// One shared background loop; it polls connected devices when any are connected, otherwise
        /// the search list.
        /// </summary>
        public async Task Run()
        {
            await Task.Run(async () =>
           {
               while (true)
               {
                   try
                   {
                       if (Bluetooth_DriveSelect.connectedDevice != null
                           && (Bluetooth_DriveSelect.connectedDevice.Count > 0))
                       {

                           foreach (BTDevice device in Bluetooth_DriveSelect.connectedDevice)
                           {
                               if (device.RssiTaskRun)
                               {
                                   Busy = true;

                                   // Not awaited; the 20 ms delay gives the update time to finish
                                   // before Rssi is read.
                                   device.Device.UpdateRssiAsync();

                                   await Task.Delay(20);

                                   // Every polled device is written into the first slot, so with
                                   // several devices that slot ends up with the last one.
                                   Bluetooth_DriveSelect.connectedDevice[0].Device = device.Device;

                                   DeviceUsed = device.Device;
                               }
                           }
                       }
                       else
                       {
                           // for updating RSSI in the search Devices Screen

                           foreach (BTDevice device in App.BluetoothDeviceList)
                           {
                               if (device.RssiTaskRun)
                               {
                                   Busy = true;

                                   device.Device.UpdateRssiAsync();

                                   await Task.Delay(20);

                                   int h = device.Device.Rssi;

                                   h.ToString();
                               }
                           }
                       }

                       Busy = false;
                       await Task.Delay(1000);
                   }
                   catch
                   {
                       await Task.Delay(1000);
                   }
               }
           });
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
                // Busy reads false whenever App.RssiTask is not running, so a stopped loop never
                // reports itself as busy.
                switch (App.RssiTask.Status)
                {
                    case TaskStatus.Running:
                        // we are good
                        break;

                    default:
                        _Busy = false;
                        break;

                }

                return _Busy;
            }
            set
            {
                _Busy = value;
            }
        }



    }
}
