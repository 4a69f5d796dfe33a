/*
 * Exchanges request and reply messages with one connected BLE device over a single notifying
 * characteristic. SetupDevice negotiates the MTU into the static actualMtu, looks up the service
 * and characteristic by fixed UUIDs and subscribes Character_ValueUpdated to notifications.
 * Request writes a message, split into MTU-sized chunks on Android, then waits on tsc.
 * Character_ValueUpdated assembles fragments into DriveReply, reports the trailing status byte and
 * completes tsc once a terminated reply is held; Request then parses DriveReply. tsc and
 * DriveReply are shared by both sides, and actualMtu by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using WelriVik.Communications;
using WelriVik.optibus;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// Wraps one connected BLE device and does message exchange over a single characteristic;
    /// SetupDevice must complete before any send, because character stays null until then and every
    /// send returns null.
    /// </summary>
    public partial class BLEDevice : Connection
    {

        #region Private Member Variables


        private IDevice device;
        private IService service;
        /// <summary>
        /// Stays null until SetupDevice succeeds, and it is the only characteristic Request writes
        /// to.
        /// </summary>
        private ICharacteristic character;
        private const int Min_MTU = 20;
        private const int Max_MTU = 512;
        /// <summary>
        /// Static, so each SetupDevice call sets the chunk size used by every BLEDevice. It stays
        /// at 20 until an MTU is negotiated.
        /// </summary>
        public static int actualMtu = Min_MTU;

        #endregion

        public BLEDevice(IDevice BTdevice)
        {
            device = BTdevice;

            // Connection priority is requested as soon as the wrapper is built, before SetupDevice
            // runs.
            device.UpdateConnectionInterval(ConnectionInterval.High);
        }





        #region Bluetooth Transmission Functions to send and Receive

        /// <summary>
        /// Send and Receive one OptiBus Message; the message queue calls this for one request at a
        /// time.
        /// </summary>
        /// <param name="MessageToSend"></param>
        /// <param name="timeToWait_ms"></param>
        /// <returns></returns>
        public async Task<OptiBusMessage> Request(OptiBusMessage MessageToSend, int timeToWait_ms = 1000)
        {
            // Counts waits that ended without a usable reply. The loop gives up after three, so
            // one call sends the message at most three times.
            int counter = 0;
            // A fresh completion source for each call, so a reply that completed an earlier
            // request does not satisfy this one. It is not renewed on retries, so a late reply to
            // an earlier send still ends the wait.
            tsc = new TaskCompletionSource<bool>();

            // Used for timing only. The stopwatches are not reset between attempts, so their
            // totals add up across retries.
            Stopwatch stopwatch_Create = new Stopwatch();
            Stopwatch stopwatch_Send = new Stopwatch();
            Stopwatch stopwatch_Reply = new Stopwatch();

            if (character != null)
            {
                do
                {
                    bool charWriteResult = false;

                    // The ATT header takes 3 bytes of a negotiated MTU; Min_MTU is already a payload size.
                    int MessageByteLength = actualMtu > Min_MTU ? actualMtu - 3 : actualMtu;

                    // Chunking happens only on Android; other platforms write the whole message in
                    // one call, whatever its length.
                    if (Device.RuntimePlatform == Device.Android && MessageToSend.GetMessageBytes().Length > MessageByteLength)
                    {
                        stopwatch_Create.Start();

                        var MessageAsBytes = MessageToSend.GetMessageBytes();

                        int startPos = 0;

                        List<byte[]> chunkArray = new List<byte[]>();



                        // Example with actualMtu 512: the payload is 509, so a 1200-byte message
                        // gives 1200 / 509 = 2 full chunks covering 1018 bytes, and the remaining
                        // 182 bytes form a third chunk.
                        for (int i = 0; i < (MessageAsBytes.Length / MessageByteLength); i++)
                        {
                            byte[] chunk = new byte[MessageByteLength];

                            Array.Copy(MessageAsBytes, startPos, chunk, 0, MessageByteLength);

                            startPos += MessageByteLength;
                            chunkArray.Add(chunk);

                        }

                        var lastBytes = MessageAsBytes.Length - startPos;

                        if (lastBytes != 0)
                        {
                            byte[] chunk = new byte[lastBytes];

                            Array.Copy(MessageAsBytes, startPos, chunk, 0, lastBytes);

                            chunkArray.Add(chunk);
                        }

                        stopwatch_Create.Stop();

                        // Seeded true. The loop stops at the first write that reports false, and a
                        // write that throws abandons the request with null and no retry.
                        charWriteResult = true;

                        stopwatch_Send.Start();

                        foreach (var Chunk in chunkArray)
                        {
                            try
                            {
                                charWriteResult = await character.WriteAsync(Chunk);
                            }
                            catch
                            {
                                return null;

                            }


                            if (!charWriteResult)
                            {
                                break;
                            }

                        }

                        if (charWriteResult)
                        {
                            this.PrintDebug(string.Format("Sent => {0}", Encoding.UTF8.GetString(MessageToSend.GetMessageBytes(), 0, MessageToSend.GetMessageBytes().Length)));
                        }
                        else
                        {
                            this.PrintDebug("Message failed to send");
                        }
                    }
                    else
                    {

                        bool charWritten = false;

                        stopwatch_Create.Start();

                        stopwatch_Create.Stop();

                        stopwatch_Send.Start();

                        try
                        {
                            charWritten = await character.WriteAsync(MessageToSend.GetMessageBytes());
                        }
                        catch
                        {
                            return null;

                        }

                        if (charWritten)
                        {
                            this.PrintDebug(string.Format("Sent => {0}", Encoding.UTF8.GetString(MessageToSend.GetMessageBytes(), 0, MessageToSend.GetMessageBytes().Length)));
                        }
                        else
                        {
                            this.PrintDebug("Message failed to send");
                        }
                    }
                    stopwatch_Send.Stop();

                    stopwatch_Reply.Start();

                    List<byte> ReadBuffList = new List<byte>();

                    // Waits until the notification handler completes tsc or timeToWait_ms passes,
                    // whichever comes first; a timeout does not throw.
                    await Task.WhenAny(new Task[] { tsc.Task, Task.Delay(timeToWait_ms) });

                    // A reply is used only when the handler completed tsc and the assembled text
                    // holds no '$'. Otherwise the attempt counts as failed, but the loop still
                    // exits if tsc was completed.
                    if (tsc.Task.IsCompleted && DriveReply != null && !DriveReply.Contains("$"))
                    {
                        var DriveReplyBytes = Encoding.UTF8.GetBytes(DriveReply);

                        ReadBuffList.AddRange(DriveReplyBytes.ToList<byte>());

                        OptiBusMessageBuilder msgBuilder = new OptiBusMessageBuilder();


                        try
                        {

                            // Parse errors are swallowed. Because tsc is complete, the loop then
                            // exits and null is returned.
                            var ReceivedMessage = msgBuilder.BuildMessage(ReadBuffList);

                            // A reply with the same message type as the request is the expected
                            // answer.
                            if (MessageToSend.GetMessageType() == ReceivedMessage.GetMessageType())
                            {
                                stopwatch_Reply.Stop();

                                this.PrintDebug("Expected Reply - Create: " + stopwatch_Create.ElapsedMilliseconds
                                    + "ms, Send: " + stopwatch_Send.ElapsedMilliseconds
                                    + "ms, Reply" + stopwatch_Reply.ElapsedMilliseconds + "ms");

                                return ReceivedMessage;
                            }
                            else if (ReceivedMessage is OptiBusErrorMessageReply)
                            {
                                stopwatch_Reply.Stop();

                                OptiBusErrorMessageReply ReceivedErrorMessage = ReceivedMessage as OptiBusErrorMessageReply;

                                this.PrintDebug("Error Reply - Create: " + stopwatch_Create.ElapsedMilliseconds
                                    + "ms, Send: " + stopwatch_Send.ElapsedMilliseconds
                                    + "ms, Reply" + stopwatch_Reply.ElapsedMilliseconds + "ms");

                                // A NotInMode error reports the drive connection as lost, unless
                                // the request was a system reset. The error reply is returned
                                // either way.
                                if (ReceivedErrorMessage.ErrorCode == (int)OptiBusMessageErrors.NotInMode && MessageToSend.GetMessageType() != RW08MessageTypes.RW08SystemReset)
                                {
                                    OnDriveConnectionLost(ReceivedErrorMessage);
                                }

                                return ReceivedMessage;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        stopwatch_Reply.Stop();
                        counter++;
                    }

                } while (!tsc.Task.IsCompleted && (counter < 3));
            }


            // Null covers these cases: no characteristic, a write that threw, three timeouts, and
            // a reply that failed to parse or matched neither the request type nor an error reply.
            return null;

        }

        public async Task SetupDevice()
        {
            try
            {
                // Asks for 512 and clamps the answer to the range 20 to 512. For example, an
                // answer of 23 is kept, giving 20 payload bytes per write, and an answer below 20
                // becomes 20.
                actualMtu = await device.RequestMtuAsync(Max_MTU);

                if (actualMtu > Max_MTU)
                {
                    actualMtu = Max_MTU;
                }
                else if (actualMtu < Min_MTU)
                {
                    actualMtu = Min_MTU;
                }


                // The service and characteristic are found by fixed UUIDs, and a failure at any
                // step here lands in the catch.
                service = await device.GetServiceAsync(Guid.Parse("49535343-fe7d-4ae5-8fa9-9fafd205e455"));
                character = await service.GetCharacteristicAsync(Guid.Parse("49535343-1e4d-4bd9-ba61-23c647249616"));
                // WithoutResponse makes each write a BLE write command, so WriteAsync does not
                // wait for an acknowledgement from the peripheral.
                character.WriteType = CharacteristicWriteType.WithoutResponse;

                // The handler is attached before updates start, so the first notification is not
                // lost.
                character.ValueUpdated += Character_ValueUpdated;
                await character.StartUpdatesAsync();

            }
            catch
            {
                // A link that is not fully set up keeps no characteristic.
                ReleaseCharacteristic();
            }
        }


        #endregion


        #region OptiStick Characteristic Changed handler


        /// <summary>
        /// Reply text assembled across notifications. It restarts whenever a fragment carries a
        /// start character, and Request reads it once tsc completes.
        /// </summary>
        private string DriveReply = null;

        /// <summary>
        /// Created by Request and completed by Character_ValueUpdated. It is null until the first
        /// Request, which the handler's null-conditional call allows for.
        /// </summary>
        private TaskCompletionSource<bool> tsc = null;

        /// <summary>
        /// Event handler for recceiving messages from the Drive
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Character_ValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs args)
        {
            ICharacteristic ChangedCharacteristics = args.Characteristic;

            var OutputBytes = ChangedCharacteristics.Value;

            this.PrintDebug(string.Format("Read: {0}", Encoding.UTF8.GetString(OutputBytes, 0, OutputBytes.Length)));

            // Each notification is one text fragment, and a reply may span several of them.
            var characString = Encoding.UTF8.GetString(OutputBytes, 0, OutputBytes.Length);

            if (characString.Length > 0)
            {
                int startLocationPercent = characString.IndexOf("%");

                int startLocationComma = characString.IndexOf(",");

                int startLocationColon = characString.IndexOf(":");

                int startLocationEqualS = characString.IndexOf("S");

                // startOfMsg is the largest of the first positions of '%', ',', ':' and 'S'.
                // Example: "xx:AB" holds only ':', at 2, so the fragment becomes ":AB" and
                // replaces DriveReply.
                int startOfMsg = -1;

                startOfMsg = startLocationPercent;

                startOfMsg = Math.Max(startOfMsg, startLocationComma);

                startOfMsg = Math.Max(startOfMsg, startLocationColon);

                startOfMsg = Math.Max(startOfMsg, startLocationEqualS);

                // A start character means a new reply begins, so the text before it and any
                // earlier partial reply are dropped.
                if (startOfMsg != -1)
                {
                    characString = characString.Substring(startOfMsg);
                    DriveReply = "";
                }

                // Without a start character, the whole fragment extends the current reply;
                // concatenating onto a null DriveReply treats it as empty.
                DriveReply = DriveReply + characString;

                int endLocation_OptibusMsg = DriveReply.IndexOf("\r");


                int startLocationOptiStick = DriveReply.IndexOf("<");

                int endLocationOptiStick = DriveReply.IndexOf(">");

                // Proceeds only once a "<hh>" block is present, with '>' exactly three characters
                // after '<'. Until then, fragments just accumulate.
                if (startLocationOptiStick != -1 && endLocationOptiStick != -1 && endLocationOptiStick - startLocationOptiStick == 3)
                {
                    // Takes the text after the first '\r', or the whole reply when there is none;
                    // its characters 1 and 2 are the hex status digits. Example: ":ABCD\r<81>"
                    // gives "<81>", then "81", then 129. Hex that is absent or invalid is logged,
                    // and no status is reported.
                    var subStatus = DriveReply.Substring(endLocation_OptibusMsg + 1);


                    try
                    {
                        string HEXString = "";

                        for (int i = 1; i <= 2; i++)
                        {
                            HEXString = HEXString + subStatus[i].ToString();
                        }

                        StatusByteReceived(Convert.ToInt32(HEXString, 16));
                    }
                    catch (Exception exception_expe)
                    {
                        this.PrintDebug(string.Format("Message Decode Exception: {0}", exception_expe.Message));
                    }

                    // Only a reply terminated by '\r' completes the wait.
                    if (endLocation_OptibusMsg != -1)
                    {
                        try
                        {

                            // Drops everything after '\r', including the status block, so that
                            // Request parses only the message; in the example, DriveReply becomes
                            // ":ABCD\r".
                            if (DriveReply.Length != endLocation_OptibusMsg + 1)
                            {
                                DriveReply = DriveReply.Remove(endLocation_OptibusMsg +1); // Remove the end of the message
                            }

                            // These positions come from the current fragment, and a position above
                            // zero cuts DriveReply from that index.
                            startLocationPercent = characString.LastIndexOf("%");

                            startLocationComma = characString.LastIndexOf(",");

                            startLocationColon = characString.LastIndexOf(":");

                            startLocationEqualS  = characString.LastIndexOf("S");

                            startOfMsg = -1;


                            startOfMsg = Math.Max(startOfMsg, startLocationPercent);
                            startOfMsg = Math.Max(startOfMsg, startLocationComma);

                            startOfMsg = Math.Max(startOfMsg, startLocationColon);

                            startOfMsg = Math.Max(startOfMsg, startLocationEqualS);

                            if (startOfMsg > 0)
                            {
                                DriveReply = DriveReply.Substring(startOfMsg);
                            }

                            // TrySetResult leaves an already completed source as it is, so further
                            // terminated replies for the same request do not throw.
                            tsc?.TrySetResult(true);

                        }
                        catch (Exception exception_expe)
                        {
                            this.PrintDebug(string.Format("Message Decode Exception: {0}", exception_expe.Message));
                        }
                    }
                    else if (endLocation_OptibusMsg != -1)
                    {
                        this.PrintDebug(string.Format("endLocation_OptibusMsg: {0}", endLocation_OptibusMsg));
                    }
                    PrintDebug(string.Format("Read Processed: {0}", DriveReply));
                }
            }
        }


        /// <summary>
        /// The stick's status byte that follows every reply; for example 0x81 means locked and in
        /// bootloader mode. Only a stick reads it.
        /// </summary>
        protected virtual void StatusByteReceived(int StatusByte)
        {
        }

        #endregion



        #region Debug Function


        private void PrintDebug(string debug)
        {
            string time = System.DateTime.UtcNow.ToString("MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }




        #endregion

    }




}
