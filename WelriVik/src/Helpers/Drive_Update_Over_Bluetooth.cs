/*
 * Programs drive firmware over the shared comms connection in up to three stages: an ID handshake,
 * then each record line of an IO firmware file, then each record line of a power firmware file.
 * Each stage runs only while writeStatus is still InProgress, so the first failed reply stops all
 * later sends. The status ends as either Complete or Error_Comms. Progress fractions are pushed to
 * the optional Drive_Update screen on the main thread.
 */
using System;
using System.Threading.Tasks;
using WelriVik.optibus;
using WelriVik.Screens;

using Xamarin.Forms;

namespace WelriVik.Helpers
    {
    /// <summary>
    /// Holds the message builder and the write state; writeStatus is public so callers can read the
    /// outcome after Download returns.
    /// </summary>
    class Drive_Update_Over_Bluetooth
        {
        public OptiBusMessageBuilder builder;
        public OptiBusMessage msg;
        public E_WriteStatus writeStatus;
        /// <summary>
        /// This may be null, and every progress update checks it first.
        /// </summary>
        Drive_Update Drive_Update_screen;

        public Drive_Update_Over_Bluetooth(Drive_Update Drive_Update_screen)
            {
            builder = new OptiBusMessageBuilder();
            msg = null;
            // It starts as Inactive, and Download moves it to InProgress.
            writeStatus = E_WriteStatus.Inactive;

            this.Drive_Update_screen = Drive_Update_screen;
            }

        /// <summary>
        /// Either file name may be null to skip that stage; with both null, only the handshake
        /// runs.
        /// </summary>
        public async Task<E_WriteStatus> Download(string fwIO_FileName, string fwPower_FileName)
            {
            fileHelper FileHelper = new fileHelper();
            string fileData = null;
            string[] Messages = null;

            writeStatus = E_WriteStatus.InProgress;

            //  Issue ID Handshake and check reply
            if (writeStatus == E_WriteStatus.InProgress)
                {
                var handshakeMessage = builder.IDHandshakeMessage_Program_IO(0, 2);
                // 1000 is passed as the wait value for each reply, and a null reply counts as a
                // comms failure.
                var reply = await App.CommsConnection.SendAndReceiveMessage(handshakeMessage, 1000);
                if (reply is OptiBusIdHandshakeMessageReply)
                    {
                    }
                else if (reply == null || reply is OptiBusErrorMessageReply)
                    {
                    writeStatus = E_WriteStatus.Error_Comms;
                    }
                }

            if (writeStatus == E_WriteStatus.InProgress)
                if (fwIO_FileName != null)
                    {
                    //  C&C firmware programming
                    //  Open the file and parse the x messages
                    fileData = FileHelper.ReadText(fwIO_FileName);
                    // The file is split on newline characters, and only lines starting with ':'
                    // are sent, one message per line, each waiting for its reply before the next
                    // is sent.
                    Messages = fileData.Split('\n');
                    int lineNumber = 0;
                    if (Drive_Update_screen != null)
                        Drive_Update_screen.ProgressfwIOValue = 0;
                    foreach (var line in Messages)
                        {
                        if (line.StartsWith(":"))
                            {
                            var lineMessage = builder.Firmware_Program_IOMessage(line);
                            var reply = await App.CommsConnection.SendAndReceiveMessage(lineMessage, 1000);
                            if (reply is OptiBus_DriveFirmware_Message_Reply)
                                {
                                lineNumber++;
                                if (Drive_Update_screen != null)
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // The fraction divides by every split line, including
                                        // skipped ones, so 4 accepted lines out of 5 show 0.8.
                                        Drive_Update_screen.ProgressfwIOValue = (float)lineNumber / (float)Messages.Length;
                                    });
                                }

                            else
                                {
                                // Any other reply type ends this loop, and the later stages then
                                // skip because the status is no longer InProgress.
                                writeStatus = E_WriteStatus.Error_Comms;
                                break;
                                }
                            }
                        }
                    }

            if (writeStatus == E_WriteStatus.InProgress)
                if (fwPower_FileName != null)
                    {
                    fileData = FileHelper.ReadText(fwPower_FileName);
                    Messages = fileData.Split('\n');
                    int lineNumber = 0;
                    if (Drive_Update_screen != null)
                        Drive_Update_screen.ProgressfwPowerValue = 0;
                    foreach (var line in Messages)
                        {
                        // The power file is filtered on lines starting with 'S' instead of ':'.
                        if (line.StartsWith("S"))
                            {
                            var lineMessage = builder.Firmware_Program_IOMessage(line);
                            var reply = await App.CommsConnection.SendAndReceiveMessage(lineMessage, 1000);
                            if (reply is OptiBus_DriveFirmware_Message_Reply)
                                {
                                lineNumber++;
                                if (Drive_Update_screen != null)
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Drive_Update_screen.ProgressfwPowerValue = (float)lineNumber / (float)Messages.Length;
                                    });
                                }

                            else
                                {
                                writeStatus = E_WriteStatus.Error_Comms;
                                break;
                                }
                            }
                        }
                    }

            // The download is marked Complete only when it reaches here with no failure.
            if (writeStatus == E_WriteStatus.InProgress)
                writeStatus = E_WriteStatus.Complete;

            return writeStatus;
            }
        }
    }
