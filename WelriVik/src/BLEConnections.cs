/*
 * Scans for nearby BLE devices and reports each one whose complete local name record is well
 * formed and passes its checksum. DiscoverDevices clears the list of seen devices, stops any scan
 * in progress, records the system-connected or paired devices for the serial port UUID, hooks
 * BTAdapter_DeviceDiscovered and starts a 30-second scan. For each new named device, the handler
 * splits the name record into screen name, brand and checksum and verifies the checksum. It then
 * builds a BLEDevice through CreateConnection, switches on its RSSI timer and raises
 * DiscoveredConnection. ideviceList is the state shared between starting the scan and the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using WelriVik.Communications;



namespace WelriVik
{
    /// <summary>
    /// Scans for BLE adverts and raises DiscoveredConnection with an OptistickSmart, DriveBLE or
    /// UnknownBle for each device whose advertised name passes the checks.
    /// </summary>
    public partial class BLEDeviceDiscovery
    {

        /// <summary>
        /// Refilled by each DiscoverDevices call with the devices the system already reports as
        /// connected or paired for the serial port UUID.
        /// </summary>
        public List<IDevice> pairList;

        /// <summary>
        /// Devices handled since the last DiscoverDevices call. The handler skips any device
        /// already in this list, so a device that advertises again during the same scan raises no
        /// second event.
        /// </summary>
        private readonly List<IDevice> ideviceList = new List<IDevice>();

        public BLEDeviceDiscovery()
        {
            return;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch what it throws; results arrive through
        /// DiscoveredConnection as devices are found.
        /// </summary>
        public async void DiscoverDevices()
        {
            // Clearing first lets devices seen in an earlier scan be reported again.
            ideviceList.Clear();

            // Ends any scan still in progress so that the new scan starts from a stopped adapter.
            await Adapter.StopScanningForDevicesAsync();

            Guid serialPortUuid = Guid.Parse("00001101-0000-1000-8000-00805F9B34FB");
            pairList = Adapter.GetSystemConnectedOrPairedDevices(new Guid[] { serialPortUuid });

            Adapter.DeviceDiscovered += this.BTAdapter_DeviceDiscovered;
            // The value is in milliseconds, so the scan stops on its own after 30 seconds.
            Adapter.ScanTimeout = 30000;

            // Exceptions from the scan are caught here and end the call without any report to the
            // caller.
            try
            {
                await Adapter.StartScanningForDevicesAsync();
            }
            catch (Exception)
            {
                // lets not bother if its not bluetooth connection ?

                return;
            }

            return;
        }


        /// <summary>
        /// Renders bytes as upper-case hex with no separators; for example { 0x1A, 0x2B } gives
        /// "1A2B".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }

        private void BTAdapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            // Devices without a name are not added to ideviceList, so they are looked at again if
            // they later advertise a name.
            if (e.Device.Name != null)
            {
                if (!ideviceList.Contains(e.Device))
                {
                    ideviceList.Add(e.Device);


                    #region Screen Name Code

                    // Screen Name Code // e.Device.AdvertisementRecords ... Contains Screen name and brand code


                    foreach (AdvertisementRecord record in e.Device.AdvertisementRecords)
                    {
                        // Only the complete local name record is parsed. Its bytes are the screen
                        // name, then one byte passed on to CreateConnection, then two ASCII hex
                        // digits for the brand and two for the checksum.
                        if (record.Type == AdvertisementRecordType.CompleteLocalName)
                        {
                            bool Msg_OK = true;
                            string ScreenName = null;
                            byte Brand = 0;
                            byte CheckSum = 0;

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

                                    // Convert.ToByte with base 16 throws on text that is not hex,
                                    // and the catch turns that into a rejected record.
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

                                    // The checksum is the byte-wrapping sum of the character codes
                                    // of the hex text of every byte before the two checksum
                                    // digits. Example: the bytes 'A', 0x07, '0', '1' give
                                    // "41073031", whose codes sum to 403, which wraps to 147, so
                                    // the record must end in "93".
                                    string recordString = BitConverter.ToString(record.Data, 0, record.Data.Length - 2);

                                    recordString = recordString.Replace("-", "");

                                    for (int i = 0; i < recordString.Length; i++)
                                    {
                                        // Byte addition wraps modulo 256 in the default unchecked
                                        // context, so long names cannot overflow here.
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
                                // The byte just before the brand digits is passed as the last
                                // argument.
                                BLEDevice btDevice = CreateConnection(e.Device, ScreenName, Brand, CheckSum, record.Data[record.Data.Length - 5]);
                                // RSSI polling is switched on before any listener receives the
                                // device.
                                btDevice.RSSITimerControl(true);

                                DiscoveredConnection?.Invoke(this, new DiscoveredConnectionEventArgs(btDevice));
                            }

                        }
                    }
                    #endregion
                }
            }
        }
    }

}
