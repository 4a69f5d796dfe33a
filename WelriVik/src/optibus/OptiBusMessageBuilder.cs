/*
 * Turns received frames into typed reply objects and builds outgoing request messages with fixed
 * command codes. BuildMessage checks that a frame ends in a carriage return and passes firmware
 * lines straight to the firmware reply. Otherwise it reads a two-digit hex control code from bytes
 * 3 and 4 and switches on it, sometimes parsing the frame a second time to pick a more specific
 * subtype. The request methods use the same code table: each passes its command code, a drive
 * address (0xFF for the stick requests that take one), any indexes and a payload to a message
 * class. Framing errors come out as BadOptiBusMessageException, unknown control codes as
 * ReplyTypeNotSupportedException, and some stick sub-commands as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVik.optibus
{
    /// <summary>
    /// Turns raw reply bytes into typed reply objects, and builds request frames for drives and the
    /// programming stick.
    /// </summary>
    public class OptiBusMessageBuilder
    {
        /// <summary>
        /// The reply type is picked from the ASCII hex command at bytes 3-4; a frame that does not
        /// end in a carriage return (0x0D) is rejected before any parsing.
        /// </summary>
        public OptiBusMessage BuildMessage(List<byte> bytes)
        {
            // Each reply constructor below receives this same list instance; no copy is made here.
            List<byte> supplied = bytes;
            var cmd = 0;

            // An empty list throws ArgumentOutOfRangeException here, so the catch wraps every
            // failure as BadOptiBusMessageException for callers.
            try
            {
                // The first byte is the start character, which is tested below to spot firmware
                // lines.
                cmd = supplied[0];

                // Checked before any parsing, so a frame missing its last byte never reaches a
                // reply constructor.
                if (supplied[supplied.Count - 1] != 0x0D)
                {
                    throw new BadOptiBusMessageException("No carriage return");
                }
            }
            catch (Exception e)
            {
                throw new BadOptiBusMessageException(e.Message);
            }

            // handle special cases
            if (cmd == ':' || cmd == 'S')
            {
                return new OptiBus_DriveFirmware_Message_Reply(supplied);
            }

            int controlCode = 0;
            try
            {
                // Bytes 3 and 4 are two ASCII hex digits; for example "2E" gives control code
                // 0x2E.
                controlCode = OptiBusMessage.AsciiBytesToInt(new byte[] { supplied[3], supplied[4] }, 16);
            }
            catch (Exception e)
            {
                // A frame of fewer than five bytes, or any failure inside AsciiBytesToInt, becomes
                // BadOptiBusMessageException here.
                throw new BadOptiBusMessageException(e.Message);
            }

            switch (controlCode)
            {
                // Normal Opti Drive Replies.
                case 0x00:
                    // Control code 0x00 is the reply to the handshake built by IdHandshakeMessage.
                    return new OptiBusIdHandshakeMessageReply(supplied);

                // The start, stop, reset and default requests, built with codes 0x01 to 0x04
                // further down, all get the generic reply.
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x04:
                    return new OptiBusGenericMessageReply(supplied);

                // The 0x05 and 0x06 requests are sent as generic messages, but their replies carry
                // data and so get their own types.
                case 0x05:
                    return new OptiBusStatusMessageReply(supplied);

                case 0x06:
                    return new OptiBusInformationMessageReply(supplied);

                case 0x07:
                    return new OptiBus_Get_ParameterMessageReply(supplied);

                case 0x08:
                    return new OptiBus_Set_ParameterMessageReply(supplied);

                case 0x09:
                    return new Optibus_ParameterListWrite_Reply(supplied);

                case 0x0A:
                    return new OptiBusSpeedReferenceMessageReply(supplied);

                case 0x0B:
                    return new OptibusDisplayMessageOnDriveReply(supplied);

                case 0x0F:
                    return new OptiBus_Get_GroupZeroBlock_Reply(supplied);

                // Error replies sent by a drive and those built locally by ERROR_Reply both parse
                // to this type.
                case 0xFF:
                    return new OptiBusErrorMessageReply(supplied);

                //opti_bus 2
                case 0x10:
                    return new OptiBusRatingInfo_E_drive_MessageReply(supplied);

                case 0x11:
                    return new OptibusStatusRequest_E_DriveMessageReply(supplied);

                // A bulk read at index 0xFF carries drive identity data instead of parameter
                // values, so it is parsed again as the 0xFF type.
                case 0x17:
                    var eBulkRead = new OptiBusParameterBulkReadMessageReply(supplied);
                    if (eBulkRead.GetIndex() != 0xFF)
                    {
                        return eBulkRead;
                    }
                    return new OptiBusParameterBulkReadMessageReply_0xFF(supplied);

                case 0x18:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                // 0x19 and 0x2B are the E drive and P drive factory default requests; like the
                // other control commands, they get the generic reply.
                case 0x19:
                    return new OptiBusGenericMessageReply(supplied);


                //Opti_Bus 4
                case 0x20:
                    return new OptiBusRatingInfo_P_drive_MessageReply(supplied);

                case 0x21:
                    return new OptibusStatusRequest_P_DriveMessageReply(supplied);

                case 0x23:
                    return new OptibusDisplayValue_P_Drive_MessageReply(supplied);

                case 0x27:
                    var pBulkRead = new OptiBusParameterBulkReadMessageReply(supplied);
                    if (pBulkRead.GetIndex() != 0xFF)
                    {
                        return pBulkRead;
                    }
                    return new OptiBusParameterBulkReadMessageReply_0xFF(supplied);

                case 0x28:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                case 0x29:
                    // 0x29 and 0x2A each have their own reply type, although both requests are
                    // built with OptibusReadPLCRoutineMessage.
                    return new OptibusReadPLCRoutineMessageReply(supplied);

                case 0x2A:
                    return new OptibusWritePLCRoutineMessageReply(supplied);

                case 0x2B:
                    return new OptiBusGenericMessageReply(supplied);


                case 0x2D:
                    // Every 0x2D reply uses this one type, whatever sub-command the request
                    // carried.
                    return new Optibus_ScopeDataTransferMessage_Reply(supplied);

                // The pair of indexes picks the layout: (0,0), (n,0) with n>0, or (n,m) with both
                // at least 1. Any other pair keeps the base reply.
                case 0x2E:
                    var replyMessage = new PLCUserParameterInformationReply(supplied);

                    if(replyMessage.Index1 == 0 && replyMessage.Index2 == 0)
                    {
                        return new PLCUserParameterInformationReply_0_0(supplied);
                    }else if(replyMessage.Index1 > 0 && replyMessage.Index2 == 0)
                    {
                        return new PLCUserParameterInformationReply_1_0(supplied);
                    }
                    else if(replyMessage.Index1 >= 1 && replyMessage.Index2 >= 1)
                    {
                        return new PLCUserParameterInformationReply_1_1(supplied);
                    }
                    // For example, Index1 of 0 with Index2 of 2 reaches this line.
                    return replyMessage;


                //OptiStick Messages.
                case 0xE0:
                    // Stick codes 0xE0 to 0xE3 (the E, P and V group zero reads, plus the V PLC
                    // read and write) all parse as bulk read replies, without looking at frame
                    // length.
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xE1:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xE2:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xE3:
                    return new OptiBusParameterBulkReadMessageReply(supplied);


                // Replies 0xE5 to 0xE8 match the four stick bootloader requests built further
                // down.
                case 0xE5:
                    return new OptiStick_BootloaderControlReply(supplied);

                case 0xE6:
                    return new OptiStick_BootloaderConfigureMessageReply(supplied);

                case 0xE7:
                    return new OptiStick_BootloadeFlashDataMessageReply(supplied);

                case 0xE8:
                    return new OptiStick_BootloadeFlashCommitMessageReply(supplied);

                // Special stick commands share control code 0xE9 and are split by sub-command;
                // sub-command 0x03 and unknown ones return null, so callers must check for null.
                case 0xE9:
                    var specialReply = new OptiStick_SpecialCommandsMessageReply(supplied);

                    // The sub-command is read from the general special reply before the specific
                    // type is built from the same bytes.
                    switch (specialReply.GetSubCommand)
                    {
                        case 0x01:
                            return new OptiStick_SpecialCommand_UserInterfaceControl_MessageReply(supplied);

                        case 0x02:
                            return new OptiStick_SpecialCommand_GetFullDetails_MessageReply(supplied);

                        case 0x03:
                            return null;

                        case 0x04:
                            return new OptiStick_SpecialCommand_GetMacAddress_MessageReply(supplied);

                        case 0x05:
                            return new OptistickRemoteUnlockReply(supplied);


                        case 0x06:
                            return new OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply(supplied);

                        case 0x07:
                            return new OptiStick_SpecialCommand_EraseOptistickData_MessageReply(supplied);


                        case 0x81:
                            return new OptiStick_SpecialCommand_SerialNumber_MessageReply(supplied);

                        case 0x82:
                            return new OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply(supplied);

                        case 0x83:
                            return new OptiStick_SpecialCommand_SpecialFeatures_MessageReply(supplied);

                        // Sub-command 0x08, sent by
                        // OptiStick_SpecialCommand_ResetConfigDataOptistickSmart, has no case here
                        // and so also yields null.
                        default:
                            return null;
                    }

                // 0xF0 is sent as a bulk read with index 0, but its reply has its own version
                // type.
                case 0xF0:
                    return new OptiStick_Version_reply(supplied);

                // From 0xF1 to 0xFA, odd codes parse as bulk reads and even codes as bulk writes,
                // matching the read and write request pairs below; 0xF7 and 0xF8 are the
                // exceptions.
                case 0xF1:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xF2:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                case 0xF3:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xF4:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                case 0xF5:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xF6:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                // 0xF7 is sent by OptiStick_networkScan as a bulk read request, and its reply is
                // parsed with the bulk write reply type.
                case 0xF7:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                case 0xF8:
                    return new OptiStick_BluetoothNameMessageReply(supplied);

                case 0xF9:
                    return new OptiBusParameterBulkReadMessageReply(supplied);

                case 0xFA:
                    return new OptiBusParameterBulkWriteMessageReply(supplied);

                // 0xD5 is the reply to SetBLEPinCode.
                case 0xD5:
                    return new OptibusSetBlePinCodeReply(supplied);


                // Unknown control codes throw instead of returning null, unlike unknown 0xE9
                // sub-commands.
                default:
                    throw new ReplyTypeNotSupportedException();
            }
        }

        /// <summary>
        /// Goes through the same checks as the byte overload, so the string must end in a carriage
        /// return.
        /// </summary>
        public OptiBusMessage BuildMessage(string message)
        {
            // Each character becomes its UTF-8 bytes; the protocol is ASCII, so non-ASCII
            // characters would add extra bytes.
            return BuildMessage(Encoding.UTF8.GetBytes(message).ToList());
        }

        public OptiBusMessage IdHandshakeMessage(int address, int deviceNumber, int randomNumber1, int randomNumber2)
        {
            return new OptiBusIdHandshakeMessage(/* Type 0 Handshake */0, address, deviceNumber, randomNumber1, randomNumber2);
        }
        /// <summary>
        /// The two programming handshakes take no address or device number, only the two random
        /// numbers.
        /// </summary>
        public OptiBusMessage IDHandshakeMessage_Program_IO(int randomNumber1, int randomNumber2)
        {
            return new OptiBusIdHandshakeMessage_Prog_IO(randomNumber1, randomNumber2);
        }
        public OptiBusMessage IDHandshakeMessage_Program_Power(int randomNumber1, int randomNumber2)
        {
            return new OptiBusIdHandshakeMessage_Prog_Power(randomNumber1, randomNumber2);
        }



        public OptiBusMessage DriveControlMessage_Start(int address)
        {
            // Requests 0x01 to 0x06 carry only the command and the address; their replies are
            // parsed under the same codes in BuildMessage.
            return new OptiBusGenericMessage(0x01, address);
        }

        public OptiBusMessage DriveControlMessage_Stop(int address)
        {
            return new OptiBusGenericMessage(0x02, address);
        }

        public OptiBusMessage DriveControlMessage_Reset(int address)
        {
            return new OptiBusGenericMessage(0x03, address);
        }

        public OptiBusMessage DriveControlMessage_Default(int address)
        {
            return new OptiBusGenericMessage(0x04, address);
        }

        public OptiBusMessage DriveStatusRequest(int address)
        {
            return new OptiBusGenericMessage(0x05, address);
        }


        public OptiBusMessage DisplayInformationRequest(int address)
        {
            return new OptiBusGenericMessage(0x06, address);
        }


        /// <summary>
        /// The three indexes select one parameter; the reply comes back under code 0x07.
        /// </summary>
        public OptiBusMessage ReadParameterValue(int address, int index1, int index2, int index3)
        {
            return new OptiBus_Get_ParameterMessage(0x07, address, index1, index2, index3);
        }

        public OptiBusMessage WriteSingleParameterValue(int address, int index1, int index2, int index3, byte[] data)
        {
            return new OptiBus_Set_ParameterMessage(0x08, address, index1, index2, index3, data);
        }

        /// <summary>
        /// Writes the special parameter at index 0,0,0xFF, packing the flags into one word sent as
        /// four ASCII hex digits.
        /// </summary>
        public OptiBusMessage Optibus_SpecialTestParameter(int address, bool screen, bool fan, bool sync, bool saveUserDefault, bool eraseUserDefault)
        {
            // With every flag false, the data sent is "0000".
            return new OptiBus_Set_ParameterMessage(0x08, address, 0x00, 0x00, 0xFF,
                IntToDataArray(SpecialParameter(screen, fan, sync, saveUserDefault, eraseUserDefault)));
        }

        /// <summary>
        /// Flag bits: fan 0x1, screen 0x4, sync 0x8, save user default 0x1000, erase user default
        /// 0x2000. For example, fan plus save gives 0x1001.
        /// </summary>
        private int SpecialParameter(bool screen, bool fan, bool sync, bool saveUserDefault, bool eraseUserDefault)
        {
            // The flag bits do not overlap, so adding works like a bitwise OR; all five flags
            // together give 0x300D.
            int flags = 0;

            if (fan)
            {
                flags++;

            }
            if (screen)
            {
                flags += 4;
            }
            if (sync)
            {
                flags += 8;
            }

            if (saveUserDefault)
            {
                flags += 0x1000;
            }
            if (eraseUserDefault)
            {
                flags += 0x2000;
            }

            return flags;
        }

        /// <summary>
        /// Builds four ASCII hex digits, most significant first; 0x1001 gives "1001". Values above
        /// 0xFFFF give more digits, and only the last four are kept.
        /// </summary>
        private byte[] IntToDataArray(int data)
        {
            // X4 pads to at least four digits; for example, 0x0D gives "000D", sent as the bytes
            // for '0', '0', '0' and 'D'.
            string hexVal = data.ToString("X4").ToUpper();
            byte[] b = new byte[] { 0x0, 0x0, 0x0, (byte)hexVal[hexVal.Length - 1] }; //Last digit
            b[2] = (byte)hexVal[hexVal.Length - 2]; //Second last digit
            b[1] = (byte)hexVal[hexVal.Length - 3]; //Third last digit
            b[0] = (byte)hexVal[hexVal.Length - 4]; //Fourth last digit
            return b;
        }

        /// <summary>
        /// Same three-index form as a single write, but with command 0x09 and its own list reply
        /// type.
        /// </summary>
        public OptiBusMessage WriteParameterList(int address, int ind1, int ind2, int ind3, byte[] data)
        {
            return new Optibus_ParameterListWrite(0x09, address, ind1, ind2, ind3, data);
        }

        public OptiBusMessage WriteSpeedReference(int address, short speed)
        {
            // The speed is a signed 16-bit value, so both directions and a zero speed fit in one
            // argument.
            return new OptiBusSpeedReferenceMessage(0x0A, address, speed);
        }

        public OptiBusMessage DriveMessageDisplayRequest(int address, int messageCode)
        {
            return new OptibusDisplayMessageOnDrive(0x0B, address, messageCode);
        }

        public OptiBusMessage Group_Zero_Block_Read(int address, int control, int index)
        {
            // Uses command 0x0F; the reply is parsed as the group zero block reply.
            return new OptiBus_Get_GroupZeroBlock(0x0F, address, control, index);
        }

        /// <summary>
        /// Builds an error reply locally: '%' + address + "FF" + error code + "0000" + checksum +
        /// CR. The checksum covers only the text between the start flag and the checksum.
        /// </summary>
        public OptiBusMessage ERROR_Reply(int address, int errorCodeToRespondWith = 0)
        {
            // For address 1 and error code 3, the text is "01FF030000", which is then checksummed
            // as is.
            string datablocks = string.Format("{0:X2}{1}{2:X2}{3}", address, "FF", errorCodeToRespondWith, "0000");

            byte[] message = Encoding.ASCII.GetBytes(datablocks);
            // The throwaway generic message is there only to reach GetChecksum.
            byte[] checkSum = new OptiBusGenericMessage(0, 0).GetChecksum(message, 0, message.Length);
            List<byte> errorMessage = new List<byte>();
            errorMessage.Add(0x25);
            errorMessage.AddRange(message);
            errorMessage.AddRange(checkSum);
            // The closing 0x0D lets the frame pass the same ending check that BuildMessage
            // applies.
            errorMessage.Add(0x0D);

            // The reply is built from the finished bytes, so it is parsed the same way as an error
            // reply received from a drive.
            return new OptiBusErrorMessageReply(errorMessage);
        }


        public OptiBusMessage Firmware_Program_IOMessage(string message)
        {
            // The text is handed over whole; replies starting with ':' or 'S' are parsed as
            // firmware replies by BuildMessage.
            return new OptiBus_DriveFirmware_Message(message);
        }


        //opti_bus 2
        public OptiBusMessage RatingInfoMessage_E_drive(int address)
        {
            return new OptiBusGenericMessage(0x10, address);
        }
        public OptiBusMessage StatusAndControlRegRequest_E_drive(int address)
        {
            return new OptiBusGenericMessage(0x11, address);
        }

        /// <summary>
        /// E drive bulk reads and writes use 0x17 and 0x18; a read reply at index 0xFF gets the
        /// identity type in BuildMessage.
        /// </summary>
        public OptiBusMessage ParameterSetRead_E_drive(int address, int index)
        {
            return new OptiBusParameterBulkReadMessage(0x17, address, index);
        }
        public OptiBusMessage ParameterSetWrite_E_drive(int address, int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0x18, address, index, data);
        }

        public OptiBusMessage FactoryParameterDefault_E_drive(int address)
        {
            return new OptiBusGenericMessage(0x19, address);
        }


        //Opti_Bus 4
        public OptiBusMessage RatingInfoMessage_P_drive(int address)
        {
            // P drive requests use codes from 0x20; each has a matching case among the reply codes
            // in BuildMessage.
            return new OptiBusGenericMessage(0x20, address);
        }

        public OptiBusMessage StatusRequest_P_Drive(int address)
        {
            return new OptiBusGenericMessage(0x21, address);
        }

        public OptiBusMessage DisplayValueRequest_P_Drive(int address)
        {
            return new OptiBusGenericMessage(0x23, address);
        }

        public OptiBusMessage ParameterSetRead_P_drive(int address, int index)
        {
            return new OptiBusParameterBulkReadMessage(0x27, address, index);
        }
        public OptiBusMessage ParameterSetWrite_P_drive(int address, int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0x28, address, index, data);
        }

        /// <summary>
        /// The read request also takes a data payload; the index and data are passed through
        /// unchanged.
        /// </summary>
        public OptiBusMessage ReadPLCRoutine_P_drive(int address, int index, byte[] data)
        {
            return new OptibusReadPLCRoutineMessage(0x29, address, index, data);
        }
        /// <summary>
        /// Builds OptibusReadPLCRoutineMessage with command 0x2A, so the write uses the read
        /// message type and only the command code differs.
        /// </summary>
        public OptiBusMessage WritePLCRoutine_P_drive(int address, int index, byte[] data)
        {
            return new OptibusReadPLCRoutineMessage(0x2A, address, index, data);
        }
        public OptiBusMessage FactoryParameterDefault_P_drive(int address)
        {
            return new OptiBusGenericMessage(0x2B, address);
        }


        public OptiBusMessage ScopeDataTransfer_P_drive(int address, int subCmd, byte[] data)
        {
            // subCmd selects the scope operation and data is its payload.
            return new Optibus_ScopeDataTransferMessage(0x2D, address, subCmd, data);
        }

        public OptiBusMessage PLCUserParameterInformationReading_P_Drive(int address, int index1, int index2)
        {
            // The reply type for 0x2E is chosen in BuildMessage from the two indexes echoed in the
            // reply.
            return new PLCUserParameterInformation(0x2E, address, index1, index2);
        }

        public OptiBusMessage SetBLEPinCode(int address, int newPinCode, int Length = 6)
        {
            // Length is passed before the pin code, the reverse of this method's parameter order,
            // and defaults to 6.
            return new OptibusSetBlePinCode(0xD5, address, Length, newPinCode);
        }


        //OptiStick Messages.
        //Opti_Stick
        public OptiBusMessage GroupZeroSetRead_E_Optistick(int index)
        {
            // E, P and V group zero reads use 0xE0, 0xE1 and 0xE2, all addressed to 0xFF.
            return new OptiBusParameterBulkReadMessage(0xE0, 0xFF, index);
        }
        public OptiBusMessage GroupZeroSetRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE1, 0xFF, index);
        }

        public OptiBusMessage GroupZeroSetRead_V_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE2, 0xFF, index);
        }
        public OptiBusMessage PLCWrite_V_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xE3, 0xFF, index, data);
        }
        /// <summary>
        /// Shares command 0xE3 with PLCWrite_V_Optistick; the two are told apart by frame length
        /// only.
        /// </summary>
        public OptiBusMessage PLCRead_V_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xE3, 0xFF, index);
        }
        //Optistick Boot uploader
        public OptiBusMessage BootloaderControl_Optistick(int action)
        {
            // action is sent as the single control value; the reply comes back as 0xE5.
            return new OptiStick_BootloaderControl(0xE5, 0xFF, action);
        }

        public OptiBusMessage CheckStick_PBL_Configure(uint totalBytes, byte[] expectedSignatureBin, byte[] expectedSignatureAes)
        {
            // The configure, data and commit messages take no address argument.
            return new OptiStick_BootloaderConfigureMessage(0xE6, totalBytes, expectedSignatureBin, expectedSignatureAes);
        }

        public OptiBusMessage OptiStick_BootloadeFlashData(ushort index, ushort packetSize, byte[] packetData)
        {
            // index and packetSize are unsigned 16-bit values, so packet indexes run from 0 to
            // 65535.
            return new OptiStick_BootloadeFlashDataMessage(0xE7, index, packetSize, packetData);
        }

        public OptiBusMessage OptiStick_BootloadeFlashCommitMessage()
        {
            return new OptiStick_BootloadeFlashCommitMessage(0xE8);
        }



        /// <summary>
        /// The argument order differs from the data order: the data holds the control state, then
        /// the three LED actions, the three LED sides, the three BT LEDs, and finally the three
        /// button actions.
        /// </summary>
        public OptiBusMessage OptiStick_SpecialCommand_UserInterfaceControl(byte controlState, byte button1Action, byte button1LedAction,
            byte button1LedSide, byte button2Action, byte button2LedAction, byte button2LedSide, byte button3Action,
            byte button3LedAction, byte button3LedSide, byte btLed1, byte btLed2, byte btLed3)
        {
            // Thirteen bytes, one for each argument.
            byte[] data = new byte[13];
            data[0] = controlState;

            data[1] = button1LedAction;
            data[2] = button2LedAction;
            data[3] = button3LedAction;

            data[4] = button1LedSide;
            data[5] = button2LedSide;
            data[6] = button3LedSide;

            data[7] = btLed1;
            data[8] = btLed2;
            data[9] = btLed3;

            data[10] = button1Action;
            data[11] = button2Action;
            data[12] = button3Action;

            // Sub-command 0x01 maps back to the user interface control reply in BuildMessage.
            return new OptiStick_SpecialCommands(0xE9, 0xFF, 0x01, data);
        }


        public OptiBusMessage OptiStick_SpecialCommand_GetFullDetails()
        {
            // Null data sends the sub-command with no payload; the replies to 0x02, 0x04 and 0x06
            // each have their own type.
            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x02, null);
        }

        public OptiBusMessage OptiStick_SpecialCommand_GetMacAddress()
        {
            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x04, null);
        }

        public OptiBusMessage OptiStick_SpecialCommand_RemoteUnlock(OptistickSmartRemoteUnLock lockAction)
        {
            // Only the low byte of the enum value is sent.
            byte[] data = { (byte)lockAction };

            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x05, data);
        }

        public OptiBusMessage OptiStick_SpecialCommand_ReadEnabledFeatures()
        {
            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x06, null);
        }

        /// <summary>
        /// The value is sent big-endian; 0x0102 becomes bytes 0x01, 0x02.
        /// </summary>
        public OptiBusMessage OptiStick_SpecialCommand_EraseOptistickData(ushort dataToErase)
        {
            byte[] data = { (byte)((dataToErase >> 8) & 0xFF), (byte)(dataToErase & 0xFF) };

            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x07, data);
        }

        public OptiBusMessage OptiStick_SpecialCommand_ResetConfigDataOptistickSmart()
        {
            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x08, null);
        }

        public OptiBusMessage OptiStick_SpecialCommand_SerialNumber(byte[] serialNumber, byte brandCode)
        {
            // The brand code follows the serial bytes; an 8-byte serial gives 9 bytes, with the
            // brand at index 8. A null serialNumber throws at the Length read.
            var tempData = new byte[serialNumber.Length + 1];
            serialNumber.CopyTo(tempData, 0);
            tempData[serialNumber.Length] = brandCode;

            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x81, tempData);
        }

        /// <summary>
        /// The name is padded with spaces to 20 bytes. A name longer than 20 characters throws
        /// IndexOutOfRangeException, and each char is cut to its low byte.
        /// </summary>
        public OptiBusMessage OptiStick_SpecialCommand_BluetoothDefaultName(string defaultName = "")
        {
            var data = new byte[20];
            for (int j = 0; j < data.Length; j++)
            {
                data[j] = 0x20;
            }

            // With the default empty name, all 20 bytes stay spaces.
            int i = 0;
            foreach (char c in defaultName)
            {
                data[i] = (byte)c;
                i++;
            }

            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x82, data);
        }

        /// <summary>
        /// The action byte comes first, then the flags big-endian.
        /// </summary>
        public OptiBusMessage OptiStick_SpecialCommand_SpecialFeatures(byte action, UInt16 flags)
        {
            // For action 2 and flags 0x0104, the data is 0x02, 0x01, 0x04.
            byte[] data = { action, (byte)((flags >> 8) & 0xFF), (byte)(flags & 0xFF) };

            return new OptiStick_SpecialCommands(
                0xE9, 0xFF,
                0x83, data);
        }




        public OptiBusMessage VersionInformationMessage_Optistick()
        {
            // The version request has no index to choose, so 0 is sent.
            return new OptiBusParameterBulkReadMessage(0xF0, 0xFF, 0);
        }


        public OptiBusMessage ParameterSetRead_E_Optistick(int index)
        {
            // The E, P and V parameter sets and the P PLC routines each use a consecutive code
            // pair, read first and then write.
            return new OptiBusParameterBulkReadMessage(0xF1, 0xFF, index);
        }
        public OptiBusMessage ParameterSetWrite_E_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF2, 0xFF, index, data);
        }

        public OptiBusMessage ParameterSetRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF3, 0xFF, index);
        }
        public OptiBusMessage ParameterSetWrite_P_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF4, 0xFF, index, data);
        }

        public OptiBusMessage PLCRead_P_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF5, 0xFF, index);
        }
        public OptiBusMessage PLCWrite_P_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xF6, 0xFF, index, data);
        }

        public OptiBusMessage OptiStick_networkScan()
        {
            // The network scan takes no index, so 0 is sent; the reply comes back under 0xF7.
            return new OptiBusParameterBulkReadMessage(0xF7, 0xFF, 0);
        }


        public OptiBusMessage BluetoothName_Optistick(int action, string name = "")
        {
            // The default empty name is passed through as is, along with action.
            return new OptiStick_BluetoothNameMessage(0xF8, 0xFF, action, name);
        }

        public OptiBusMessage ParameterSetRead_V_Optistick(int index)
        {
            return new OptiBusParameterBulkReadMessage(0xF9, 0xFF, index);
        }
        public OptiBusMessage ParameterSetWrite_V_Optistick(int index, byte[] data)
        {
            return new OptiBusParameterBulkWriteMessage(0xFA, 0xFF, index, data);
        }
    }
}
