/*
 * Sends firmware to a connected device over the app's shared comms connection after an ID
 * handshake, in up to two stages: IO first, then power. Each stage reads a text file, sends the
 * qualifying lines one at a time and waits for an acknowledgement of each. It pushes progress to
 * the Drive_Update screen on the UI thread. writeStatus carries the outcome from step to step, so
 * a failed exchange sets Error_Comms and every later stage is skipped. Download returns Complete
 * only if every step that ran succeeded.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelriVik
{
    class Drive_Update_Over_Bluetooth
    {
        public OptiBusMessageBuilder builder;
        public optibus.OptiBusMessage msg;
        public E_WriteStatus writeStatus;
        private Drive_Update Drive_Update_screen;

        public Drive_Update_Over_Bluetooth(Drive_Update Drive_Update_screen)
        {
            builder = new OptiBusMessageBuilder();
            msg = null;
            writeStatus = E_WriteStatus.Inactive;
            this.Drive_Update_screen = Drive_Update_screen;
        }

        /// <summary>
        /// Either file name may be null to skip that stage; with both null, only the handshake
        /// runs, and a good handshake still returns Complete.
        /// </summary>
        public async Task<E_WriteStatus> Download(string fwIO_FileName, string fwPower_FileName)
        {
            var FileHelper = new fileHelper();

            string fileString;
            string[] Messages = null;

            writeStatus = E_WriteStatus.InProgress;

            if (writeStatus == E_WriteStatus.InProgress)
            {
                var msg = builder.IDHandshakeMessage_Program_IO(0, 2);
                var reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
                // Only a null or error reply fails the handshake; a handshake reply, or any other
                // non-null reply type, lets the update go on.
                if (!(reply is OptiBusIdHandshakeMessageReply) && (reply == null || reply is OptiBusErrorMessageReply))
                {
                    writeStatus = E_WriteStatus.Error_Comms;
                }
            }

            if (writeStatus == E_WriteStatus.InProgress && fwIO_FileName != null)
            {
                //Read the IO firmware file line by line
                fileString = FileHelper.ReadText(fwIO_FileName);
                // Splitting only on '\n' keeps any trailing '\r' on each line, and the line is
                // passed to the builder with it.
                Messages = fileString.Split('\n', StringSplitOptions.None);

                int currentMessage = 0;

                Drive_Update_screen.ProgressfwIOValue = (float)0.0;

                foreach (var Message in Messages)
                {
                    // Only lines starting with ':' are sent; blank or other lines are skipped but
                    // still count in Messages.Length.
                    if (Message.StartsWith(":"))
                    {
                        DateTime SentTime = DateTime.UtcNow;
                        SentTime.ToString("MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                        var firmwareMsg = builder.Firmware_Program_IOMessage(Message);

                        //Send Message
                        var reply = await App.CommsConnection.SendAndReceiveMessage(firmwareMsg, 1000);

                        // Any reply other than a firmware acknowledgement, including a null reply,
                        // ends this stage at once and also keeps the power stage from running.
                        if (reply is OptiBus_DriveFirmware_Message_Reply)
                        {
                            currentMessage++;
                            if (Drive_Update_screen != null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Progress is acknowledged lines over all split lines: 50
                                    // acknowledged out of 200 lines gives 0.25.
                                    Drive_Update_screen.ProgressfwIOValue = currentMessage / (float)Messages.Length;
                                });
                            }
                        }
                        else
                        {
                            writeStatus = E_WriteStatus.Error_Comms;
                            break;
                        }
                    }
                }

            }

            if (writeStatus == E_WriteStatus.InProgress && fwPower_FileName != null)
            {
                //Read the power firmware file line by line
                fileString = FileHelper.ReadText(fwPower_FileName);
                Messages = fileString.Split('\n', StringSplitOptions.None);

                int currentMessage = 0;

                Drive_Update_screen.ProgressfwPowerValue = (float)0.0;

                foreach (var Message in Messages)
                {
                    // Here only lines starting with 'S' are sent; the same builder call, timeout
                    // and failure handling as in the IO stage apply.
                    if (Message.StartsWith("S"))
                    {
                        DateTime SentTime = DateTime.UtcNow;
                        SentTime.ToString("MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                        var firmwareMsg = builder.Firmware_Program_IOMessage(Message);

                        //Send Message
                        var reply = await App.CommsConnection.SendAndReceiveMessage(firmwareMsg, 1000);

                        if (reply is OptiBus_DriveFirmware_Message_Reply)
                        {
                            currentMessage++;
                            if (Drive_Update_screen != null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Drive_Update_screen.ProgressfwPowerValue = currentMessage / (float)Messages.Length;
                                });
                            }
                        }
                        else
                        {
                            writeStatus = E_WriteStatus.Error_Comms;
                            break;
                        }
                    }
                }

            }


            // Still InProgress here only when the handshake and every stage that ran succeeded.
            if (writeStatus == E_WriteStatus.InProgress)
            {
                writeStatus = E_WriteStatus.Complete;
            }

            return writeStatus;
        }
    }
}
