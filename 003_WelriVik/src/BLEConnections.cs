using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;



namespace WelriVik
{
    public class BLEConnections
    {

        public List<IDevice> pairList;


        public BLEConnections()
        {
            return;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch what it throws; results show up in
        /// App.BluetoothDeviceList as devices are found.
        /// </summary>
        public async void DiscoverDevices()
        {
            App.BluetoothDeviceList.Clear();

            await App.BTAdapter.StopScanningForDevicesAsync();

            Guid OS_ID = Guid.Parse("00001101-0000-1000-8000-00805F9B34FB");
            pairList = App.BTAdapter.GetSystemConnectedOrPairedDevices(new Guid[] { OS_ID });

            // Subscribes again on every call without unsubscribing, so repeated discovery adds
            // more handlers.
            App.BTAdapter.DeviceDiscovered += this.BTAdapter_DeviceDiscovered;
            // Scans stop by themselves after 30 seconds.
            App.BTAdapter.ScanTimeout = 30000;

            try
            {
                await App.BTAdapter.StartScanningForDevicesAsync();
            }
            catch (Exception)
            {
                // lets not bother if its not bluetooth connection ?

                return;
            }

            return;
        }


        public static string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }

        private void BTAdapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            if (e.Device.Name != null)
            {
                WelriVik.BTDevice btDevice = new BTDevice()
                {
                    Device = e.Device,
                    HasNavigation = false
                };

                // Each device is handled only the first time it is seen, so a later advert with a
                // valid name is not checked.
                if (!App.ideviceList.Contains(e.Device))
                {
                    App.ideviceList.Add(e.Device);


                    #region Screen Name Code

                    // Screen Name Code // e.Device.AdvertisementRecords ... Contains Screen name and brand code


                    foreach (AdvertisementRecord record in e.Device.AdvertisementRecords)
                    {
                        if (record.Type == AdvertisementRecordType.CompleteLocalName)
                        {
                            bool Msg_OK = true;
                            string ScreenName = null;
                            byte Brand = 0;
                            byte CheckSum = 0;

                            // The name needs at least six bytes: the screen name, one byte not
                            // read, two hex characters of brand, then two hex characters of
                            // checksum.
                            if (record.Data.Length <= 5) //2 for name 2 for brand 1 checksum per byte
                            {
                                Msg_OK = false; // Message was too short
                            }

                            if (Msg_OK)
                            {
                                try
                                {
                                    ScreenName = System.Text.Encoding.UTF8.GetString(record.Data, 0, record.Data.Length - 5);

                                    string BrandString = System.Text.Encoding.UTF8.GetString(record.Data, record.Data.Length - 4, 2);
                                    string CheckSumString = System.Text.Encoding.UTF8.GetString(record.Data, record.Data.Length - 2, 2);

                                    Brand = Convert.ToByte(BrandString, 16);
                                    CheckSum = Convert.ToByte(CheckSumString, 16);
                                }
                                catch
                                {
                                    Msg_OK = false; // Couldnt convert ack msg to byte
                                }
                            }

                            if (Msg_OK)
                            {
                                try
                                {
                                    byte calc = 0;

                                    // The checksum adds up the ASCII codes of the uppercase hex
                                    // text of every byte before the checksum, and wraps at 256;
                                    // for bytes 0x41 0x42 that is "4142" = 0x34+0x31+0x34+0x32 =
                                    // 0xCB.
                                    string recordString = BitConverter.ToString(record.Data, 0, record.Data.Length - 2);

                                    recordString = recordString.Replace("-", "");

                                    for (int i = 0; i < recordString.Length; i++)
                                    {
                                        calc += (byte)recordString[i];
                                    }

                                    if (calc != CheckSum)
                                    {
                                        Msg_OK = false;
                                    }
                                }
                                catch
                                {
                                    Msg_OK = false;
                                }
                            }

                            if (Msg_OK)
                            {
                                btDevice.ScreenName = ScreenName;
                                btDevice.BrandCode = Brand;
                                btDevice.RssiTaskRun = true;

                                // Only adverts that pass the length, parse and checksum checks are
                                // listed, with RSSI polling switched on.
                                App.BluetoothDeviceList.Add(btDevice, false);
                            }

                        }
                    }
                    #endregion
                }
            }
        }
    }

}
