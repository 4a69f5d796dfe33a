/*
 * Turns received byte frames into typed reply objects and creates typed request objects, one
 * factory method per command. BuildMessage first checks that the frame ends with a carriage
 * return, which is 13. A leading byte of 0x3A or 0x53 sends the frame straight to the firmware
 * reply. Any other frame has a two-character hex command id read from bytes 3 and 4, and that id
 * selects the reply class. Commands 46 and 0xE9 are parsed twice: first to read a sub-field, then
 * as the matching subclass. The request factories hold no state; each one passes a fixed command
 * number, and the OptiStick ones also pass address 0xFF, to a message class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriVik.optibus;

namespace WelriVik
{
    /// <summary>
    /// Holds no fields, so one instance can parse replies and build requests in any order.
    /// </summary>
    public class OptiBusMessageBuilder
    {
        /// <summary>
        /// Parses one received frame. Framing and indexing failures surface as
        /// BadOptiBusMessageException, and an unlisted command id throws
        /// ReplyTypeNotSupportedException. Some 0xE9 sub-commands return null instead of a reply.
        /// </summary>
        public optibus.OptiBusMessage BuildMessage(List<byte> bytes)
        {
            // The reply constructors receive the caller's list itself, not a copy made here.
            var message = bytes;
            int replyCommand;
            try
            {
        
                // On an empty list this indexing throws; the catch below rewraps that as
                // BadOptiBusMessageException.
                replyCommand = message[0];
                var count = message.Count-1;
                // The frame must end with byte 13, the carriage return.
                if (message[count] != 13)
                {
                    throw new BadOptiBusMessageException("No carriage return");
                }
            }
            catch (Exception e)
            {
                // The BadOptiBusMessageException thrown just above is also caught here and
                // rethrown with the same text, so callers see a single exception type for framing
                // errors.
                throw new BadOptiBusMessageException(e.Message);
            }
            // Firmware replies are recognised by their first byte alone and skip the command-id
            // lookup below.
            if (replyCommand == 0x3A || replyCommand == 0x53)
            {
                return new OptiBus_DriveFirmware_Message_Reply(message);
            }
            int commandId;
            try
            {
                // Frames shorter than five bytes fail this indexing and are rewrapped as
                // BadOptiBusMessageException.
                commandId = optibus.OptiBusMessage.AsciiBytesToInt(new[] {message[3] ,  message[4] }, 16);

            }
            catch (Exception e)
            {
                throw new BadOptiBusMessageException(e.Message);
            }

            // Several ids share a reply class. Ids 1 to 4, 25 and 43 all use the generic reply.
            // The bulk read and bulk write reply classes serve the E, P and V parameter and PLC
            // commands and most of the OptiStick 0xF_ commands.
            switch (commandId)
            {
                case 0:
                    return new OptiBusIdHandshakeMessageReply(message);
                case 1:
                case 2:
                case 3:
                case 4:
                    return new OptiBusGenericMessageReply(message);
                case 5:
                    return new OptiBusStatusMessageReply(message);
                case 6:
                    return new OptiBusInformationMessageReply(message);
                case 7:
                    return new OptiBus_Get_ParameterMessageReply(message);
                case 8:
                    return new OptiBus_Set_ParameterMessageReply(message);
                case 9:
                    return new Optibus_ParameterListWrite_Reply(message);
                case 10:
                    return new OptiBusSpeedReferenceMessageReply(message);
                case 11:
                    return new OptibusDisplayMessageOnDriveReply(message);
                case 15:
                    return new OptiBus_Get_GroupZeroBlock_Reply(message);
                case 255:
                    return new OptiBusErrorMessageReply(message);
                case 16:
                    return new OptiBusRatingInfo_E_drive_MessageReply(message);
                case 17:
                    return new OptibusStatusRequest_E_DriveMessageReply(message);
                case 23:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 24:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 25:
                    return new OptiBusGenericMessageReply(message);
                case 32:
                    return new OptiBusRatingInfo_P_drive_MessageReply(message);
                case 33:
                    return new OptibusStatusRequest_P_DriveMessageReply(message);
                case 35:
                    return new OptibusDisplayValue_P_Drive_MessageReply(message);
                case 39:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 40:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 41:
                    return new OptibusReadPLCRoutineMessageReply(message);
                case 42:
                    return new OptibusWritePLCRoutineMessageReply(message);
                case 43:
                    return new OptiBusGenericMessageReply(message);
                case 45:
                    return new Optibus_ScopeDataTransferMessage_Reply(message);
                case 46:
                    var plcReply = new PLCUserParameterInformationReply(message);
                    // A provisional reply is built only to read Index1 and Index2. The frame is
                    // then parsed again: 0,0 and >0,0 and both ≥1 each select a subclass. Any
                    // other pair returns the provisional reply; for example, Index1 0 with Index2
                    // 2 does.
                    if (plcReply.Index1 == 0 && plcReply.Index2 == 0)
                    {
                        return new PLCUserParameterInformationReply_0_0(message);
                    }
                    else if (plcReply.Index1 > 0 && plcReply.Index2 == 0)
                    {
                        return new PLCUserParameterInformationReply_1_0(message);
                    }
                    else if (plcReply.Index1 >= 1 && plcReply.Index2 >= 1)
                    {
                        return new PLCUserParameterInformationReply_1_1(message);
                    }
                    return plcReply;
                    
                case 0xE0:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xE1:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xE2:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xE3:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xE5:
                    return new OptiStick_BootloaderControlReply(message);
                case 0xE6:
                    return new OptiStick_BootloaderConfigureMessageReply(message);
                case 0xE7:
                    return new OptiStick_BootloadeFlashDataMessageReply(message);
                case 0xE8:
                    return new OptiStick_BootloadeFlashCommitMessageReply(message);
                case 0xE9:
                    // Sub-command 0x03 and any unlisted sub-command return null, so callers must
                    // check for null before using the result.
                    var subCmd = new OptiStick_SpecialCommandsMessageReply(message);
                    switch (subCmd.GetSubCommand)
                    {
                        case 0x01:
                            return new OptiStick_SpecialCommand_UserInterfaceControl_MessageReply(message);
                        case 0x02:
                            return new OptiStick_SpecialCommand_GetFullDetails_MessageReply(message);
                        case 0x03:
                            return null;
                        case 0x04:
                            return new OptiStick_SpecialCommand_GetMacAddress_MessageReply(message);
                        case 0x05:
                            return new OptistickRemoteUnlockReply(message);
                        case 0x06:
                            return new OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply(message);
                        case 0x07:
                            return new OptiStick_SpecialCommand_EraseOptistickData_MessageReply(message);
                        case 0x81:
                            return new OptiStick_SpecialCommand_SerialNumber_MessageReply(message);
                        case 0x82:
                            return new OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply(message);
                        case 0x83:
                            return new OptiStick_SpecialCommand_SpecialFeatures_MessageReply(message);
                        default :
                            return null;
                    }
                    
                case 0xF0:
                    return new OptiStick_Version_reply(message);
                case 0xF1:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xF2:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 0xF3:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xF4:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 0xF5:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xF6:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 0xF7:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 0xF8:
                    return new OptiStick_BluetoothNameMessageReply(message);
                case 0xF9:
                    return new OptiBusParameterBulkReadMessageReply(message);
                case 0xFA:
                    return new OptiBusParameterBulkWriteMessageReply(message);
                case 0xD5:
                    return new OptibusSetBlePinCodeReply(message);
                default:
                    // Ids with no case, such as 12 to 14 or 0xE4, end up here.
                    throw new ReplyTypeNotSupportedException();
            }

            
        }

        public optibus.OptiBusMessage BuildMessage(string message)
        {
            // The string is encoded as UTF-8. A non-ASCII character becomes several bytes and
            // shifts every later byte position that the parser reads.
            return BuildMessage(Encoding.UTF8.GetBytes(message).ToList());
        }

        public optibus.OptiBusMessage IdHandshakeMessage(int address, int deviceNumber, int randomNumber1, int randomNumber2)
        {
            
            // Command 0 is the handshake request; its reply is parsed by case 0 above.
            return new OptiBusIdHandshakeMessage(0, address, deviceNumber, randomNumber1, randomNumber2);
            
        }

        public optibus.OptiBusMessage IDHandshakeMessage_Program_IO(int randomNumber1, int randomNumber2)
        {
            // Takes no address or command number here; those are left to the message class.
            return new OptiBusIdHandshakeMessage_Prog_IO(randomNumber1, randomNumber2);
        }

        public optibus.OptiBusMessage IDHandshakeMessage_Program_Power(int randomNumber1, int randomNumber2)
        {
            return new OptiBusIdHandshakeMessage_Prog_Power(randomNumber1, randomNumber2);
        }

        public optibus.OptiBusMessage DriveControlMessage_Start(int address)
        {
            // Commands 1 to 6 use the same generic request class and differ only in the command
            // number.
            return new OptiBusGenericMessage(1, address);
        }

        public optibus.OptiBusMessage DriveControlMessage_Stop(int address)
        {
            return new OptiBusGenericMessage(2, address);
        }

        public optibus.OptiBusMessage DriveControlMessage_Reset(int address)
        {
            return new OptiBusGenericMessage(3, address);
        }

        public optibus.OptiBusMessage DriveControlMessage_Default(int address)
        {
            return new OptiBusGenericMessage(4, address);
        }

        public optibus.OptiBusMessage DriveStatusRequest(int address)
        {
            return new OptiBusGenericMessage(5, address);
        }

        public optibus.OptiBusMessage DisplayInformationRequest(int address)
        {
            return new OptiBusGenericMessage(6, address);
        }

        public optibus.OptiBusMessage ReadParameterValue(int address, int index1, int index2, int index3)
        {
            // Command 7 reads one parameter at a three-part index; command 8 below writes one.
            return new OptiBus_Get_ParameterMessage(7, address, index1, index2, index3);
        }

        public optibus.OptiBusMessage WriteSingleParameterValue(int address, int index1, int index2, int index3,
            byte[] data)
        {
            return new OptiBus_Set_ParameterMessage(8, address, index1, index2, index3, data);
        }

        public optibus.OptiBusMessage Optibus_SpecialTestParameter(int address, bool screen, bool fan, bool sync, bool saveUserDefault, bool eraseUserDefault)
        {
            // Writes a four-character hex bit mask to index 0,0,0xFF. For example, screen plus fan
            // gives 4 + 1 = 5, which is sent as the characters of "0005".
            return new OptiBus_Set_ParameterMessage(8, address, 0, 0, 0xFF, IntToDataArray(SpecialParameter(screen, fan, sync, saveUserDefault, eraseUserDefault)));
        }

        /// <summary>
        /// Bit layout: fan is bit 0, screen bit 2, sync bit 3, save bit 12 and erase bit 13; every
        /// other bit is zero. With all five set the value is 1+4+8+4096+8192 = 12301 (0x300D),
        /// which fits in four hex digits.
        /// </summary>
        private int SpecialParameter(bool screen, bool fan, bool sync, bool saveUserDefault, bool eraseUserDefault)
        {
            int retVal = 0;
            if (fan)
            {
                retVal += 1;
            }

            if (screen)
            {
                retVal += (1 << 2);
            }

            if (sync)
            {
                retVal += (1 << 3);
            }

            if (saveUserDefault)
            {
                retVal += (1 << 12);
            }

            if (eraseUserDefault)
            {
                retVal += (1 << 13);
            }

            return retVal;
        }

        private byte[] IntToDataArray(int data)
        {
            // X4 pads the value to at least four hex digits. Only the last four characters are
            // copied, in order, so 12301 becomes the bytes of '3','0','0','D'. A value above
            // 0xFFFF would lose its high digits.
            var str = data.ToString("X4").ToUpper();
            var retVal = new byte[] {0x30, 0x30, 0x30, (byte) str[str.Length - 1]};
            retVal[2] = (byte) str[str.Length - 2];
            retVal[1] = (byte) str[str.Length - 3];
            retVal[0] = (byte) str[str.Length - 4];
            return retVal;
        }

        public optibus.OptiBusMessage WriteParameterList(int address, int ind1, int ind2, int ind3, byte[] data)
        {
            // Commands 9, 10 and 11 below each have their own request class and a matching reply
            // case.
            return new Optibus_ParameterListWrite(9, address, ind1, ind2, ind3, data);
        }

        public optibus.OptiBusMessage WriteSpeedReference(int address, short speed)
        {
            return new OptiBusSpeedReferenceMessage(10, address, speed);
        }

        public optibus.OptiBusMessage DriveMessageDisplayRequest(int address, int messageCode)
        {
            return new OptibusDisplayMessageOnDrive(11, address, messageCode);
        }

        /// <summary>
        /// Reads a group zero block at the given index
        /// </summary>
        public optibus.OptiBusMessage Group_Zero_Block_Read(int address, int control, int index)
        {
            // Command 15 pairs with the group-zero block reply in BuildMessage.
            return new OptiBus_Get_GroupZeroBlock(15, address, control, index);
        }

        /// <summary>
        /// Builds an error reply locally instead of receiving one. The frame is 0x25, then ASCII
        /// text, then the two checksum bytes, then 0x0D. For address 1 and code 0 the text is
        /// "01FF000000", giving a 14-byte frame. The reply constructor then checksums 14 − 4 = 10
        /// bytes from index 1, which is exactly this text. Address and code must each be in 0 to
        /// 255 so that each fills exactly two characters.
        /// </summary>
        public optibus.OptiBusMessage ERROR_Reply(int address, int errorCodeToRespondWith = 0x00)
        {
            // we start with this as we have no point in calculation the checksum later so we might as well use it now.
            // has the final output of string and data bytes wrapped around this string.
            string errorText = $"{address:X2}FF{errorCodeToRespondWith:X2}0000";
            // ascii byte represntation of the string we build above.
            byte[] actualByteBuild = Encoding.ASCII.GetBytes(errorText);
            // hard wire the checksum as we know the type and such. its an easy one
            byte[] checkSum = new OptiBusGenericMessage(0, 0).GetChecksum(actualByteBuild, 0, actualByteBuild.Length);

            var errorMessageOut = new List<byte>() {0x25};
            errorMessageOut.AddRange(actualByteBuild);
            errorMessageOut.AddRange(checkSum);
            errorMessageOut.Add(0x0D);
            return new OptiBusErrorMessageReply(errorMessageOut);
        }

        public optibus.OptiBusMessage Firmware_Program_IOMessage(string message)
        {
            // Wraps a firmware text line in a firmware request; these frames are not built by
            // command number.
            return new OptiBus_DriveFirmware_Message(message);
        }

        public optibus.OptiBusMessage RatingInfoMessage_E_drive(int address)
        {
            // Commands 16, 17 and 25 are E-drive requests that carry only a command number and an
            // address.
            return new OptiBusGenericMessage(16, address);
        }

        public optibus.OptiBusMessage StatusAndControlRegRequest_E_drive(int address)
        {
            return new OptiBusGenericMessage(17, address);
        }

        public optibus.OptiBusMessage ParameterSetRead_E_drive(int address, int index)
        {
            // Bulk parameter reads and writes carry a single index; writes also carry a data
            // array.
            return new OptiBusParameterBulkReadMessage(23, address, index);
        }

        public optibus.OptiBusMessage ParameterSetWrite_E_drive(int address, int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(24, address, index, data);
        }

        public optibus.OptiBusMessage FactoryParameterDefault_E_drive(int address)
        {
            return new OptiBusGenericMessage(25, address);
        }

        public optibus.OptiBusMessage RatingInfoMessage_P_drive(int address)
        {
            // Commands 32, 33, 35 and 43 are P-drive requests that carry only a command number and
            // an address.
            return new OptiBusGenericMessage(32, address);
        }

        public optibus.OptiBusMessage StatusRequest_P_Drive(int address)
        {
            return new OptiBusGenericMessage(33, address);
        }

        public optibus.OptiBusMessage DisplayValueRequest_P_Drive(int address)
        {
            return new OptiBusGenericMessage(35, address);
        }

        public optibus.OptiBusMessage ParameterSetRead_P_drive(int address, int index)
        {
            return new OptiBusParameterBulkReadMessage(39, address, index);
        }

        public optibus.OptiBusMessage ParameterSetWrite_P_drive(int address, int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(40, address, index, data);
        }

        public optibus.OptiBusMessage ReadPLCRoutine_P_drive(int address, int index, byte[] data)
        {
            // Commands 41 and 42 both use this request class; only the command number differs.
            return new OptibusReadPLCRoutineMessage(41, address, index, data);
        }

        public optibus.OptiBusMessage WritePLCRoutine_P_drive(int address, int index, byte[] data)
        {
            return new OptibusReadPLCRoutineMessage(42, address, index, data);
        }

        public optibus.OptiBusMessage FactoryParameterDefault_P_drive(int address)
        {
            return new OptiBusGenericMessage(43, address);
        }

        public optibus.OptiBusMessage ScopeDataTransfer_P_drive(int address, int subCmd, byte[] data)
        {
            // Command 45 carries a sub-command and a data payload; its reply is parsed by case 45
            // above.
            return new Optibus_ScopeDataTransferMessage(45, address, subCmd, data);
        }
        public optibus.OptiBusMessage PLCUserParameterInformationReading_P_Drive(int address, int index1, int index2)
        {
            // The reply to command 46 is split by its two indexes in BuildMessage.
            return new PLCUserParameterInformation(46, address, index1, index2);
        }

        public optibus.OptiBusMessage SetBLEPinCode(int address ,int newPinCode, int Length =6)
        {
            // The argument order differs here: the length comes before the pin code in the
            // constructor. The length defaults to 6.
            return new OptibusSetBlePinCode(0xD5, address, Length, newPinCode);
        }

        public optibus.OptiBusMessage GroupZeroSetRead_E_Optistick(int index)
        {
            // OptiStick requests use address 0xFF. In the bulk read request, that address selects
            // CopystickStartFlag instead of StartFlag.
            return new OptiBusParameterBulkReadMessage(0xE0, 0xFF, index);
        }

        public optibus.OptiBusMessage GroupZeroSetRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE1, 0xFF, index);
        }

        public optibus.OptiBusMessage GroupZeroSetRead_V_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE2, 0xFF, index);
        }

        public optibus.OptiBusMessage PLCWrite_V_Optistick(int index, byte[] data)
        {
            // Command 0xE3 serves both this write and the read below. BuildMessage always parses
            // an 0xE3 reply as a bulk read reply.
            return new OptiBusParameterBulkWriteMessage(0xE3, 0xFF, index, data);
        }

        public optibus.OptiBusMessage PLCRead_V_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE3, 0xFF, index);
        }

        public optibus.OptiBusMessage BootloaderControl_Optistick(int action)
        {
            // Commands 0xE5 to 0xE8 drive the bootloader. The configure, flash-data and commit
            // constructors take no address.
            return new OptiStick_BootloaderControl(0xE5, 0xFF, action);
        }

        public optibus.OptiBusMessage CheckStick_PBL_Configure(uint totalBytes, byte[] expectedSignatureBin,
            byte[] expectedSignatureAes)
        {
            return new OptiStick_BootloaderConfigureMessage(0xE6, totalBytes, expectedSignatureBin,
                expectedSignatureAes);
        }

        public optibus.OptiBusMessage OptiStick_BootloadeFlashData(ushort index, ushort packetSize, byte[] packetData)
        {
            return new OptiStick_BootloadeFlashDataMessage(0xE7, index, packetSize, packetData);
        }

        public optibus.OptiBusMessage OptiStick_BootloadeFlashCommitMessage()
        {
            return new OptiStick_BootloadeFlashCommitMessage(0xE8);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_UserInterfaceControl(byte controlState,
            byte button1Action, byte button1LedAction, byte button1LedSide, byte button2Action, byte button2LedAction,
            byte button2LedSide, byte button3Action, byte button3LedAction, byte button3LedSide, byte btLed1,
            byte btLed2, byte btLed3)
        {
            // The 13-byte payload follows wire order, not parameter order. It holds the control
            // state, three LED actions, three LED sides, three Bluetooth LEDs, and then three
            // button actions.
            var optionalData = new byte[13];
            optionalData[0x00] = controlState;
            optionalData[0x01] = button1LedAction;
            optionalData[0x02] = button2LedAction;
            optionalData[0x03] = button3LedAction;
            optionalData[0x04] = button1LedSide;
            optionalData[0x05] = button2LedSide;
            optionalData[0x06] = button3LedSide;
            optionalData[0x07] = btLed1;
            optionalData[0x08] = btLed2;
            optionalData[0x09] = btLed3;
            optionalData[0x0A] = button1Action;
            optionalData[0x0B] = button2Action;
            optionalData[0x0C] = button3Action;


            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x01, optionalData);
        }

        /// <summary>
        /// Requests the full details of the Optistick
        /// </summary>
        public optibus.OptiBusMessage OptiStick_SpecialCommand_GetFullDetails()
        {
            // Sub-commands that carry no payload (0x02, 0x04, 0x06 and 0x08) pass null as their
            // optional data.
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x02, null);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_GetMacAddress()
        {
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x04, null);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_RemoteUnlock(OptistickSmartRemoteUnLock lockAction)
        {
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x05, new[] {(byte) lockAction});
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_ReadEnabledFeatures()
        {
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x06, null);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_EraseOptistickData(ushort dataToErase)
        {
            // The value is sent big-endian; for example, 0x1234 becomes {0x12, 0x34}.
            var optional = new byte[2]
            {
                (byte) (dataToErase  >> 8),
                (byte) dataToErase
            };
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x07, optional);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_ResetConfigDataOptistickSmart()
        {
            // Sub-command 0x08 has no case in BuildMessage, so its reply is returned as null by
            // the default branch.
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x08, null);
        }

        public optibus.OptiBusMessage OptiStick_SpecialCommand_SerialNumber(byte[] serialNumber, byte brandCode)
        {
            // The payload is the serial number bytes followed by one brand-code byte, so its
            // length is the serial length plus 1.
            var optional = new byte[serialNumber.Length + 0x01];
            serialNumber.CopyTo(optional, 0);
            optional[serialNumber.Length] = brandCode;
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x81, optional);
        }
        
        public optibus.OptiBusMessage OptiStick_SpecialCommand_BluetoothDefaultName(string defaultName = "")
        {
            // Twenty space bytes (0x20) are laid down first, and the name overwrites them from the
            // start. Each character keeps only its low 8 bits. A name longer than 20 characters
            // throws IndexOutOfRangeException.
            var optional = new byte[] {0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20};

            int index = 0x00;
            foreach (var c in defaultName)
            {
                optional[index] = (byte) c;
                index++;
            }
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x82, optional);    
        }

        
        public optibus.OptiBusMessage OptiStick_SpecialCommand_SpecialFeatures(byte action, ushort flags )
        {
            // The payload is three bytes: the action, then the high byte and low byte of the
            // flags.
            var optional = new byte[]
            {
                action,
                (byte)( flags >> 8) ,
                (byte) flags
            };
            return new OptiStick_SpecialCommands(0xE9, 0xFF,0x83, optional);
        }

        public optibus.OptiBusMessage VersionInformationMessage_Optistick()
        {
            // Command 0xF0 is built as a bulk read with index 0, but its reply is parsed as
            // OptiStick_Version_reply.
            return new OptiBusParameterBulkReadMessage(0xF0, 0xFF, 0x00);
        }

        public optibus.OptiBusMessage ParameterSetRead_E_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF1, 0xFF, index);
        }

        public optibus.OptiBusMessage ParameterSetWrite_E_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF2, 0xFF, index, data);
        }

        public optibus.OptiBusMessage ParameterSetRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF3, 0xFF, index);
        }

        public optibus.OptiBusMessage ParameterSetWrite_P_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF4, 0xFF, index, data);
        }

        public optibus.OptiBusMessage PLCRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF5, 0xFF, index);
        }

        public optibus.OptiBusMessage PLCWrite_P_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF6, 0xFF, index, data);
        }

        public optibus.OptiBusMessage OptiStick_networkScan()
        {
            // Network scan is sent as a bulk read of command 0xF7 with index 0.
            return new OptiBusParameterBulkReadMessage(0xF7, 0xFF, 0x00);
        }

        public optibus.OptiBusMessage BluetoothName_Optistick(int action, string name = "")
        {
            // The name defaults to an empty string; what the message does with it depends on the
            // action.
            return new OptiStick_BluetoothNameMessage(0xF8, 0xFF, action, name);
        }

        public optibus.OptiBusMessage ParameterSetRead_V_Optistick(int index)
        {
            // Commands 0xF9 and 0xFA read and write the V parameter set through the bulk read and
            // bulk write classes.
            return new OptiBusParameterBulkReadMessage(0xF9, 0xFF, index);
        }

        public optibus.OptiBusMessage ParameterSetWrite_V_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xFA, 0xFF, index, data);
        }


    }
}
