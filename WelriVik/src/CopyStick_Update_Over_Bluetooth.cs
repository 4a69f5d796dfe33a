/*
 * Drives firmware work on an OptiStick over the app's comms link: it reads the stick's status,
 * switches the stick into or out of its bootloader, and flashes a firmware file in 64-byte
 * packets. EnterBootloader, EnterSecureBootloader, ExitBootloader and Download each set
 * writeStatus to InProgress (Download does so after reading its file), call
 * RSSITimerControl(false) on the device, then call GetStickStatus. GetStickStatus fills the Stick*
 * fields and SerialNumber, and the only status it ever sets is Error_Comms. In EnterBootloader,
 * ExitBootloader and Download, each later step runs only while writeStatus is still InProgress, so
 * the first error set is the one returned. The bootloader entry and exit methods disconnect the
 * device when they succeed, while Download leaves the link open and reports progress to the update
 * screen.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using WelriVik.Communications;
using WelriVik.Screens;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.Parameter;

namespace WelriVik
{
    class CopyStick_Update_Over_Bluetooth
    {
        /// <summary>
        /// Outcome of the current or last operation: Inactive until one runs, InProgress while its
        /// steps run, then Complete or one Error_ value when it returns.
        /// </summary>
        public enum E_WriteStatus
        {
            Inactive,
            InProgress,
            Error_Comms,
            Error_Locked,
            Error_Bootloader_Not_Detected,
            Error_Bootloader_AlreadyActive,
            Error_Bootloader_ConfigError,
            Error_Bootloader_WriteError,
            Error_InvalidFile,
            Complete
        };

        private BLEDevice btDevice;
        /// <summary>
        /// May be null, in which case Download skips its progress updates.
        /// </summary>
        private OptiStick_Update OptiStick_Update_screen;

        public OptiBusMessageBuilder builder;
        public OptiBusMessage OptiStick_SpecialCommand_GetFullDetails;
        public OptiBusMessage BootloaderControl_Optistick;

        /// <summary>
        /// Holds the last reply from GetStickStatus or from the bootloader control exchange.
        /// </summary>
        public OptiBusMessage msg;

        public Boolean StickLocked = false;
        public Boolean StickPBLActive = false;
        public Int32 StickVersion = 0;
        public Int32 StickRevision = 0;
        public Int32 StickSvn = 0;
        public UInt64 SerialNumber = 0;

        /// <summary>
        /// Shared by all steps of an operation. Each step checks it and only replaces InProgress
        /// with an error, and GetStickStatus never resets it, so callers set InProgress first.
        /// </summary>
        public E_WriteStatus writeStatus = E_WriteStatus.Inactive;

        public CopyStick_Update_Over_Bluetooth(BLEDevice btDevice, OptiStick_Update OptiStick_Update_screen)
        {
            this.builder = new OptiBusMessageBuilder();
            this.OptiStick_SpecialCommand_GetFullDetails = null;
            this.msg = null;
            this.StickLocked = false;
            this.StickPBLActive = false;
            this.StickVersion = 0;
            this.StickRevision = 0;
            this.SerialNumber = 0;
            this.StickSvn = 0;
            this.writeStatus = E_WriteStatus.Inactive;
            this.btDevice = btDevice;
            this.OptiStick_Update_screen = OptiStick_Update_screen;
        }

        /// <summary>
        /// StickVersion holds hundredths, so 123 becomes 1.23. The "F" format gives two decimals in
        /// the current culture, so the separator may be a comma.
        /// </summary>
        public string GetStickVersionString()
        {
            double version = (double)StickVersion / 100;
            return version.ToString("F");
        }
        /// <summary>
        /// Zero-pads to at least three digits: revision 7 gives "007", while 1234 stays "1234".
        /// </summary>
        public string GetStickRevisionString()
        {
            return StickRevision.ToString().PadLeft(3, '0');
        }
        /// <summary>
        /// Padded the same way as the revision; StickSvn stays 0 when only the older version reply
        /// was available.
        /// </summary>
        public string GetStickSvnString()
        {
            return StickSvn.ToString().PadLeft(3, '0');
        }

        /// <summary>
        /// Tries the full-details query first and falls back to the older version query when the
        /// reply is not a full-details reply, for example null or another type. An exception from
        /// either exchange, or a fallback reply of the wrong type, sets Error_Comms, and the Stick*
        /// fields then keep their earlier values.
        /// </summary>
        public async Task GetStickStatus()
        {
            // try full status
            OptiStick_SpecialCommand_GetFullDetails = builder.OptiStick_SpecialCommand_GetFullDetails();
            try
            {
                msg = await App.CommsConnection.SendAndReceiveMessage(OptiStick_SpecialCommand_GetFullDetails, 1000);
                OptiStick_SpecialCommand_GetFullDetails_MessageReply stickFullDetails;
                if ((stickFullDetails = msg as OptiStick_SpecialCommand_GetFullDetails_MessageReply) != null)
                {
                    StickLocked = stickFullDetails.GetLockedStatus;
                    StickPBLActive = stickFullDetails.GetPblStatus;
                    StickVersion = stickFullDetails.GetOptistickSoftwareVersion;
                    StickRevision = stickFullDetails.GetOptistickSoftwareRevision;
                    StickSvn = stickFullDetails.GetOptistickSoftwareSvn;
                    SerialNumber = stickFullDetails.GetSerialNumber;
                }
                else
                {
                    // full status not supported - use old status message command
                    OptiBusMessage VersionInformationMessage_Optistick = builder.VersionInformationMessage_Optistick();

                    msg = await App.CommsConnection.SendAndReceiveMessage(VersionInformationMessage_Optistick, 1000);
                    OptiStick_Version_reply versionReply;
                    if ((versionReply = msg as OptiStick_Version_reply) != null)
                    {
                        StickLocked = versionReply.IsLocked;
                        StickPBLActive = versionReply.IsInBootLoader;
                        StickVersion = versionReply.OptistickSoftwareVersion;
                        StickRevision = versionReply.OptistickSoftwareRevision;
                        SerialNumber = versionReply.SerialNumber;
                        // The older reply carries no SVN, so it is reported as 0.
                        StickSvn = 0;
                    }
                    else
                    {
                        writeStatus = E_WriteStatus.Error_Comms;
                    }
                }
            }
            catch
            {
                writeStatus = E_WriteStatus.Error_Comms;
            }
        }
        /// <summary>
        /// Sends one bootloader control message with the given mode. The reply's content is not
        /// examined, so only an exception changes writeStatus (to Error_Comms). Callers pass 0x01
        /// from EnterBootloader, 0x00 from ExitBootloader and 0xA5 from EnterSecureBootloader.
        /// </summary>
        async Task RunMsgSequence_BootloaderControl_Optistick(Int32 Mode)
        {
            BootloaderControl_Optistick = builder.BootloaderControl_Optistick(Mode);

            try
            {
                msg = await App.CommsConnection.SendAndReceiveMessage(BootloaderControl_Optistick, 1000);
                OptiStick_BootloaderControlReply BootloaderControlReply;
                if ((BootloaderControlReply = msg as OptiStick_BootloaderControlReply) != null)
                {
                    // nothing to do
                }
            }
            catch
            {
                writeStatus = E_WriteStatus.Error_Comms;
            }
        }

        /// <summary>
        /// Enters the bootloader only when the stick answered, is unlocked (or IgnoreLockStatus is
        /// true) and is not already in it. Example: a locked stick with IgnoreLockStatus false
        /// returns Error_Locked without sending the control message or disconnecting.
        /// </summary>
        public async Task<E_WriteStatus> EnterBootloader(Boolean IgnoreLockStatus = false)
        {
            writeStatus = E_WriteStatus.InProgress;

            btDevice.RSSITimerControl(false);

            await GetStickStatus();

            if (writeStatus == E_WriteStatus.InProgress)
            {
                if (StickLocked && !IgnoreLockStatus)
                {
                    writeStatus = E_WriteStatus.Error_Locked;
                }
            }

            if (writeStatus == E_WriteStatus.InProgress)
            {
                if (!StickPBLActive)
                {
                    // entry to bootloader mode required
                    await RunMsgSequence_BootloaderControl_Optistick(0x01);
                }
                else
                {
                    writeStatus = E_WriteStatus.Error_Bootloader_AlreadyActive;
                }
            }


            // now logoff from optistick so it can perform its function
            if (writeStatus == E_WriteStatus.InProgress)
            {
                // Disconnect runs only on the success path; after any error the link stays open.
                await btDevice.Disconnect();
                writeStatus = E_WriteStatus.Complete;
            }
            return writeStatus;
        }
        /// <summary>
        /// Unlike EnterBootloader, this checks neither the lock nor the bootloader state; it sends
        /// mode 0xA5 and disconnects whatever GetStickStatus reported. It never sets Complete: it
        /// returns InProgress, or Error_Comms if either exchange threw.
        /// </summary>
        public async Task<E_WriteStatus> EnterSecureBootloader()
        {
            writeStatus = E_WriteStatus.InProgress;

            btDevice.RSSITimerControl(false);

            await GetStickStatus();

            await RunMsgSequence_BootloaderControl_Optistick(0xA5);


            // now logoff from optistick so it can perform its function
            await btDevice.Disconnect();

            return writeStatus;
        }
        /// <summary>
        /// Mirrors EnterBootloader: it requires the stick to report its bootloader active, sends
        /// mode 0x00, then disconnects and returns Complete. The lock flag is not checked here.
        /// </summary>
        public async Task<E_WriteStatus> ExitBootloader()
        {
            writeStatus = E_WriteStatus.InProgress;

            btDevice.RSSITimerControl(false);

            await GetStickStatus();

            if (writeStatus == E_WriteStatus.InProgress)
            {
                if (StickPBLActive)
                {
                    // exit from bootloader mode required
                    await RunMsgSequence_BootloaderControl_Optistick(0x00);
                }
                else
                {
                    writeStatus = E_WriteStatus.Error_Bootloader_Not_Detected;
                }
            }

            // now logoff from optistick so it can perform its function
            if (writeStatus == E_WriteStatus.InProgress)
            {
                await btDevice.Disconnect();
                writeStatus = E_WriteStatus.Complete;
            }

            return writeStatus;
        }

        /// <summary>
        /// Expands each hex digit to four binary digits, so "A3" gives "10100011". A non-hex
        /// character makes Convert.ToByte throw FormatException.
        /// </summary>
        string Hex2Binary(string hexvalue)
        {
            StringBuilder binaryval = new StringBuilder();
            for (int x = 0; x < hexvalue.Length; x++)
            {
                byte thebyte = Convert.ToByte(hexvalue.Substring(x, 1), 16);
                binaryval.Append(Convert.ToString(thebyte, 2).PadLeft(4, '0'));
            }

            //return string
            return binaryval.ToString();
        }



        /// <summary>
        /// Flashes a firmware file from the app's file folder to a stick already in its bootloader.
        /// It reads and decodes the file, checks that the bootloader is active, configures it with
        /// the image size and both signatures, sends the data packets, then commits. The first
        /// nonzero returned status or wrong-type reply ends the sequence with that error.
        /// </summary>
        public async Task<E_WriteStatus> Download(string FileName)
        {
            byte[] FlashFileData = null;
            FLASH SoftwareUpgradeFile = null;
            byte[] expectedSignature_Bin;
            byte[] expectedSignature_AES;
            UInt32 FileFlashSize;

            fileHelper filehelper = new fileHelper();
            try
            {
                // The path is the helper's folder path, then "/", then FileName.
                var TheOptistickFile = new OptiStickFirmwareFile(new PCLExt.FileStorage.Files.FileFromPath(filehelper.folderPath(false) + "/" + FileName));

                try
                {
                    // The signed layout is tried first; the unsigned one is tried only if reading
                    // the signed layout throws.
                    SoftwareUpgradeFile = TheOptistickFile.FileContents;
                }
                catch {
                   // could not read as a signed file, try old file processing for backwards compatibility
                    try
                    {
                        SoftwareUpgradeFile = TheOptistickFile.FileContents_unsigned;
                    }
                    catch
                    {
                        // could not read old file either, something wrong with the file
                    }
                }

                // If both reads failed, SoftwareUpgradeFile is still null here and this line
                // throws, which the outer catch turns into Error_InvalidFile. Sig1 and Sig2 are
                // hex text, so an odd length or a non-hex digit also throws into that catch.
                expectedSignature_Bin = HexStringConverter.ToByteArray(SoftwareUpgradeFile.Sig1);
                expectedSignature_AES = HexStringConverter.ToByteArray(SoftwareUpgradeFile.Sig2);

                // Value carries the image as Base64; text that is not valid Base64 also ends in
                // Error_InvalidFile.
                FlashFileData = Convert.FromBase64String(SoftwareUpgradeFile.Value);
            }
            catch
            {
                // invalid file
                writeStatus = E_WriteStatus.Error_InvalidFile;
                return writeStatus;
            }

            
            writeStatus = E_WriteStatus.InProgress;

            btDevice.RSSITimerControl(false);

            await GetStickStatus();

            // This check runs whatever GetStickStatus set, so a comms failure with StickPBLActive
            // false is reported as Error_Bootloader_Not_Detected rather than Error_Comms.
            if (!StickPBLActive)
            {
                writeStatus = E_WriteStatus.Error_Bootloader_Not_Detected;
            }


            // Size is hex text read by DDF_functions.ParseHexValue. This line is outside any try
            // block, so an exception here faults the returned task.
            FileFlashSize = (UInt32)(DDF_functions.ParseHexValue(SoftwareUpgradeFile.Size));

            // configure stick ready for the specific file
            OptiBusMessage CheckStick_PBL_Configure_MessageReq;
            if (writeStatus == E_WriteStatus.InProgress)
            {
                // The stick is told the image size and both expected signatures before any data is
                // sent. A nonzero returned status, or any other reply type, gives
                // Error_Bootloader_ConfigError.
                CheckStick_PBL_Configure_MessageReq = builder.CheckStick_PBL_Configure(FileFlashSize, expectedSignature_Bin, expectedSignature_AES);

                // Unlike in GetStickStatus, sends in Download are not inside a try block, so a
                // thrown exception leaves this method instead of setting Error_Comms.
                CheckStick_PBL_Configure_MessageReq = await App.CommsConnection.SendAndReceiveMessage(CheckStick_PBL_Configure_MessageReq, 1000);
                OptiStick_BootloaderConfigureMessageReply StickBootloaderConfigureReply;
                if ((StickBootloaderConfigureReply = CheckStick_PBL_Configure_MessageReq as OptiStick_BootloaderConfigureMessageReply) != null)
                {
                    Int32 ReturnedStatus = StickBootloaderConfigureReply.getReturnedStatus();
                    if (ReturnedStatus != 0)
                    {
                        writeStatus = E_WriteStatus.Error_Bootloader_ConfigError;
                    }
                }
                else
                {
                    writeStatus = E_WriteStatus.Error_Bootloader_ConfigError;
                }
            }

            // program file data to optistick
            if (writeStatus == E_WriteStatus.InProgress)
            {
                // Packet number sent with each data message, starting at 0.
                UInt16 index = 0;
                const UInt16 TargetPacketSize = 64;
                UInt16 packetSize = TargetPacketSize;
                // Steps i by the size of the packet just sent, and stops at the end of the data or
                // at the first write error. Example: 150 bytes go as packets 0, 1 and 2, of 64, 64
                // and 22 bytes, at offsets 0, 64 and 128. With empty data the loop does not run
                // and the commit follows directly.
                for (int i = 0; (i < FlashFileData.Length) && (writeStatus == E_WriteStatus.InProgress); i += packetSize, index++)
                {
                    packetSize = TargetPacketSize;
                    if ((i + packetSize) >= FlashFileData.Length)
                    {
                        packetSize = (UInt16)(FlashFileData.Length - i);
                    }

                    byte[] data = new byte[packetSize];
                    System.Buffer.BlockCopy(FlashFileData, i, data, 0, packetSize);

                    OptiBusMessage OptiStick_BootloadeFlashDataMessage = builder.OptiStick_BootloadeFlashData(index, packetSize, data);


                    OptiStick_BootloadeFlashDataMessage = await App.CommsConnection.SendAndReceiveMessage(OptiStick_BootloadeFlashDataMessage, 1000);
                    OptiStick_BootloadeFlashDataMessageReply OptiStick_BootloadeFlashDataReply;
                    if ((OptiStick_BootloadeFlashDataReply = OptiStick_BootloadeFlashDataMessage as OptiStick_BootloadeFlashDataMessageReply) != null)
                    {
                        Int32 ReturnedStatus = OptiStick_BootloadeFlashDataReply.getReturnedStatus();
                        if (ReturnedStatus != 0)
                        {
                            writeStatus = E_WriteStatus.Error_Bootloader_WriteError;
                        }
                    }
                    else
                    {
                        writeStatus = E_WriteStatus.Error_Bootloader_WriteError;
                    }

                    if (OptiStick_Update_screen != null)
                    {
                        // BeginInvokeOnMainThread queues the progress update without waiting, so
                        // the UI does not hold up the data loop.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                OptiStick_Update_screen.ProgressValue = ((float)i) / ((float)FlashFileData.Length);
                            }
                        );
                    }
                }
            }

            if (writeStatus == E_WriteStatus.InProgress)
            {
                // commit the flash data
                OptiBusMessage OptiStick_BootloadeFlashCommitMessage = builder.OptiStick_BootloadeFlashCommitMessage();

                OptiStick_BootloadeFlashCommitMessage = await App.CommsConnection.SendAndReceiveMessage(OptiStick_BootloadeFlashCommitMessage, 1000);
                OptiStick_BootloadeFlashCommitMessageReply OptiStick_BootloadeFlashCommitReply;
                if ((OptiStick_BootloadeFlashCommitReply = OptiStick_BootloadeFlashCommitMessage as OptiStick_BootloadeFlashCommitMessageReply) != null)
                {
                    Int32 ReturnedStatus = OptiStick_BootloadeFlashCommitReply.getReturnedStatus();
                    if (ReturnedStatus != 0)
                    {
                        writeStatus = E_WriteStatus.Error_Bootloader_WriteError;
                    }
                }
                else
                {
                    writeStatus = E_WriteStatus.Error_Bootloader_WriteError;
                }
            }


            // Download does not disconnect, so the link stays open after Complete or an error.
            if (writeStatus == E_WriteStatus.InProgress)
            {
                writeStatus = E_WriteStatus.Complete;
            }

            return writeStatus;
        }

        private static class HexStringConverter
        {
            /// <summary>
            /// Turns each pair of hex characters into one byte, so "0AFF" gives {0x0A, 0xFF}. An
            /// odd-length string throws from Substring at its last character, and a non-hex pair
            /// throws FormatException.
            /// </summary>
            public static byte[] ToByteArray(string HexString)
            {
                int NumberChars = HexString.Length;
                byte[] bytes = new byte[NumberChars / 2];
                for (int i = 0; i < NumberChars; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
                }
                return bytes;
            }
        }
    }
}
