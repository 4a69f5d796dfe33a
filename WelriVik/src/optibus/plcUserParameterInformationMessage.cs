/*
 * Builds the PLC user parameter information request and reads its fixed-length replies. The
 * request constructor turns the address, command and two indexes into two ASCII characters each,
 * appends a checksum and the end flag, then calls UpdateMessageType on the finished frame. The
 * reply base class rejects any length other than 36 in its CheckLength override and parses the
 * echoed indexes. The three subclasses read their own fields from the same byte range, 9 to 32, at
 * fixed offsets. The file also holds a plain property holder for rating details and an exception
 * type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelriVik.OptibusMessageHelpers;


namespace WelriVik.optibus
{
    /// <summary>
    /// Twelve-byte request: start flag, address, command, index1 and index2 as two ASCII characters
    /// each, a checksum and the end flag.
    /// </summary>
    public class PLCUserParameterInformation : OptiBusRequestMessage
    {
        /// <summary>
        /// Only the first two bytes of each value's ASCII encoding go into the frame, so each value
        /// takes exactly two positions.
        /// </summary>
        public PLCUserParameterInformation(int cmd, int addr, int index1, int index2) : base(cmd, addr)
        {
            Message = new System.Collections.Generic.List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var index1Bytes = GetAsciiBytes(IntToAddressCommandString(index1));
            var index2Bytes = GetAsciiBytes(IntToAddressCommandString(index2));

            // This frame starts with StartFlag rather than the CopystickStartFlag used by the
            // OptiStick requests.
            Message.Add(StartFlag); // 1
            Message.Add(addressBytes[0]); //2
            Message.Add(addressBytes[1]); //3
            Message.Add(cmdBytes[0]); //4
            Message.Add(cmdBytes[1]); //5
            Message.Add(index1Bytes[0]); //6
            Message.Add(index1Bytes[1]); //7
            Message.Add(index2Bytes[0]); //8
            Message.Add(index2Bytes[1]); //9

            // The checksum covers the 8 characters from byte 1 to byte 8, which is everything
            // after the start flag.
            var checksum = GetChecksum(Message.ToArray(), 1, 8); //10,11

            // The checksum characters land at zero-based positions 9 and 10, and the end flag at
            // position 11, giving 12 bytes.
            Message.Add(checksum[0]);
            Message.Add(checksum[1]);
            Message.Add(EndFlag); // 12

            this.UpdateMessageType();
        }
    }

    /// <summary>
    /// Every reply layout is 36 bytes long. Index1 and index2 are echoed back so the caller can
    /// pick the matching subclass (0/0, 1/0 or 1/1).
    /// </summary>
    public class PLCUserParameterInformationReply : OptiBusMessageReply
    {
        /// <summary>
        /// The subclasses do not override CheckLength, so this one size applies to every reply
        /// layout.
        /// </summary>
        private static readonly int MESSAGE_SIZE = 36;

        public PLCUserParameterInformationReply(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        public int Index1
        {
            // Bytes 5 and 6 are parsed as a base-16 number, so the characters "0A" give 10.
            get { return AsciiBytesToInt(new byte[] {Message[5], Message[6]}, 16); }
        }

        public int Index2
        {
            get { return AsciiBytesToInt(new byte[] {Message[7], Message[8]}, 16); }
        }
    }

    public class PLCUserParameterInformationReply_0_0 : PLCUserParameterInformationReply
    {
        public PLCUserParameterInformationReply_0_0(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        public int PLCUserParameterRegister
        {
            get
            {
                // The fields of this layout run back to back from byte 9 to byte 32; four hex
                // characters give a value from 0 to 0xFFFF.
                return AsciiBytesToInt(new byte[] { Message[9], Message[10], Message[11], Message[12] }, 16);
            }
        }
        public int PLCLockCondition
        {
            get
            {
                // Two hex characters limit this field to 0 to 255.
                return AsciiBytesToInt(new byte[] { Message[13], Message[14] }, 16);
            }
        }
        public int PLCUpdateCounter
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[15], Message[16] }, 16);
            }
        }
        public int OLEDLanguageIndex
        {
            get
            {
                // The same four bytes are parsed again on every read, because nothing is cached.
                return AsciiBytesToInt(new byte[] { Message[17], Message[18], Message[19], Message[20] }, 16);
            }
        }
        public int OLEDVersion
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[21], Message[22], Message[23], Message[24] }, 16);
            }
        }
        public int PLCLanguageIndex
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[25], Message[26], Message[27], Message[28] }, 16);
            }
        }
        public int PLCUserID
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[29], Message[30], Message[31], Message[32] }, 16);
            }
        }
    }
    public class PLCUserParameterInformationReply_1_0 : PLCUserParameterInformationReply
    {
        public PLCUserParameterInformationReply_1_0(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        public int ParameterLimit
        {
            get
            {
                // This layout shares bytes 9 to 32 with the 0/0 layout, so the index echo is the
                // only way to tell which fields are present.
                return AsciiBytesToInt(new byte[] { Message[9], Message[10], Message[11], Message[12] }, 16);
            }
        }
        public int Unit
        {
            get
            {
                // One 16-bit field holds both values: the high byte is the unit and the low byte
                // is the decimal places. For example, 0x0302 gives unit 3 and 2 decimal places.
                return AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) >> 8;
            }
        }
        public int DecimalPlaces
        {
            get
            {
                // Unit and DecimalPlaces each parse the same four characters separately. The mask
                // keeps only the low byte, so it always lies between 0 and 255.
                return AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) & 0xFF;
            }
        }
        /// <summary>
        /// Bytes 17 to 32 hold the first part of the description, and the 1/1 reply carries the
        /// rest in bytes 9 to 32.
        /// </summary>
        public string FirstHalfOfDescription
        {
            get
            {
                byte[] temp = new byte[] { Message[17],  Message[18], Message[19], Message[20], Message[21], Message[22], Message[23], Message[24],
                                           Message[25], Message[26], Message[27], Message[28], Message[29], Message[30], Message[31], Message[32]};

                // A new helper is created on each read, and the 16 raw bytes are passed to it
                // unparsed.
                return new Parameter_Helper().GetString(temp);
            }
        }
    }
    public class PLCUserParameterInformationReply_1_1 : PLCUserParameterInformationReply
    {
        public PLCUserParameterInformationReply_1_1(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        public string SecondHalfOfDescription
        {
            get
            {
                // The 24 bytes from 9 to 32 are taken as they are. Together with the 16 bytes of
                // the 1/0 reply, the description has 40 characters.
                byte[] temp = new byte[] { Message[9], Message[10], Message[11], Message[12], Message[13], Message[14], Message[15], Message[16],
                                           Message[17], Message[18], Message[19], Message[20], Message[21], Message[22], Message[23], Message[24],
                                           Message[25], Message[26], Message[27], Message[28], Message[29], Message[30], Message[31], Message[32]};

                return new Parameter_Helper().GetString(temp);
            }
        }
    }

    public class RatingInfoReplyObject
    {
        /// <summary>
        /// The internal constructor means only code in this assembly can create instances. Callers
        /// then fill the public settable properties.
        /// </summary>
        internal RatingInfoReplyObject()
        {

        }
        public decimal softWareVersion { get; set; }
        public string driveTypeString { get; set; }
        public int driveTypeNumber { get; set; }
        public string driveSize { get; set; }
        public string outphase { get; set; }
        public string InPhase { get; set; }
        public Screens.DriveTypeEnum driveEnumType { get; set; }
        public bool iskW { get; set; }
        public string voltage { get; set; }
        public int driveCode { get; set; }
    }

    /// <summary>
    /// Carries no message or data; its type alone signals the condition to a catch block.
    /// </summary>
    public class ReplyTypeNotSupportedException : Exception
    {
        public ReplyTypeNotSupportedException()
        {

        }
    }
}
