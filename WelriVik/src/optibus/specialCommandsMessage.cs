/*
 * Builds special-command requests and decodes their replies. The request frame follows the address
 * and command layout, adds a subcommand pair and an optional payload of two characters per data
 * byte, then ends with checksum and end flag. OptiStick_SpecialCommandsMessageReply accepts any
 * length and exposes only the subcommand at indices 5 and 6. Each derived reply pins an exact
 * length in CheckLength and reads its fields as ASCII hex at fixed offsets, some of them in the
 * constructor. The full-details reply also updates the shared connection's DeviceStatus, and the
 * enabled-features reply parses its fields only when its message version is 1.
 */
using System;
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiStick_SpecialCommands : OptiBusRequestMessage
    {
        public OptiStick_SpecialCommands(int cmd, int addr, int SubCommand, Byte[] data) : base(cmd, addr)
        {
            // Message is assigned a fresh list here and filled strictly in wire order.
            Message = new System.Collections.Generic.List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var subCommandBytes = GetAsciiBytes(IntToAddressCommandString(SubCommand));
            // Stays null when no data is given; the frame is then ten bytes, laid out like the
            // bootloader control request.
            Byte[] dataChars = null;
            if (data != null)
            {
                dataChars = new Byte[data.Length * 2];
            }

            Message.Add(CopystickStartFlag); // 1
            Message.Add(addressBytes[0]); //2
            Message.Add(addressBytes[1]); //3
            Message.Add(cmdBytes[0]); //4
            Message.Add(cmdBytes[1]); //5
            Message.Add(subCommandBytes[0]); //6
            Message.Add(subCommandBytes[1]); //7

            int count = 0;
            if (data != null)
            {
                foreach (byte x in data)
                {
                    // Each data byte is widened to a char and converted the same way as an address
                    // or command, contributing two characters.
                    char c = (char) x;
                    var charBytes = GetAsciiBytes(IntToAddressCommandString(c));
                    dataChars[count] = charBytes[0];
                    count++;
                    dataChars[count] = charBytes[1];
                    count++;
                    // Encoding stops once 40 characters, that is twenty data bytes, have been
                    // written.
                    if (count >= 40)
                        break;
                }

                for (int i = 0; i < dataChars.Length; i++)
                {
                    Message.Add(dataChars[i]);
                }
            }

            // Covers everything after the start flag, payload included.
            var checksum = GetChecksum(Message.ToArray(), 1, Message.Count - 1); //8,9

            Message.Add(checksum[0]);
            Message.Add(checksum[1]);
            Message.Add(EndFlag); // 10

            // Called only after the checksum and end flag are in place, as in the bootloader
            // control request.
            this.UpdateMessageType();
        }
    }

    public class OptiStick_SpecialCommandsMessageReply : OptiBusMessageReply
    {
        internal OptiStick_SpecialCommandsMessageReply(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        /// <summary>
        /// Empty, so the base type takes replies of any size and each derived type supplies its own
        /// length rule.
        /// </summary>
        protected override void CheckLength()
        {
            ;
        }

        public int GetSubCommand
        {
            // Read on demand from the stored Message rather than parsed during construction.
            get { return AsciiBytesToInt(new byte[] {Message[5], Message[6]}, 16); }
        }
    }

    class OptiStick_SpecialCommand_UserInterfaceControl_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        /// <summary>
        /// Each derived reply fixes its own exact length this way; a mismatch throws
        /// BadOptiBusMessageException.
        /// </summary>
        readonly int MessageLength = 36;

        public OptiStick_SpecialCommand_UserInterfaceControl_MessageReply(List<byte> message) : base(message)
        {

        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }
    }


    class OptiStick_SpecialCommand_GetFullDetails_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        /// <summary>
        /// C# runs field initializers before the base constructor, so this 40 is already set for
        /// any length check made while the base is constructed.
        /// </summary>
        readonly int MessageLength = 40;

        public OptiStick_SpecialCommand_GetFullDetails_MessageReply(List<byte> message) : base(message)
        {
            // The status byte is read from the raw list during construction and pushed to the
            // shared connection when it is an OptistickSmart; other connection types are left alone.
            int temp_status1 = OptiBusMessage.AsciiBytesToInt(new byte[] { message[35], message[36] }, 16);

            if (App.CommsConnection is WelriVik.Communications.OptistickSmart)
            {
                ((WelriVik.Communications.OptistickSmart)App.CommsConnection).DeviceStatus = temp_status1;
            }
        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

        /// <summary>
        /// Version, revision and serial number use the same offsets as the version reply, but
        /// indices 15 to 18 are read here as an SVN value.
        /// </summary>
        public int GetOptistickSoftwareVersion
        {
            get
            {
                return OptiBusMessage.AsciiBytesToInt(new byte[] { Message[7], Message[8], Message[9], Message[10] }, 16);
            }
        }
        public int GetOptistickSoftwareRevision
        {
            get
            {
                return OptiBusMessage.AsciiBytesToInt(new byte[] { Message[11], Message[12], Message[13], Message[14] }, 16);
            }
        }
        public int GetOptistickSoftwareSvn
        {
            get
            {
                return OptiBusMessage.AsciiBytesToInt(new byte[] { Message[15], Message[16], Message[17], Message[18] }, 16);
            }
        }
        public UInt64 GetSerialNumber
        {
            get
            {
                // Sixteen characters, indices 19 to 34, make up the serial number.
                byte[] ser = new byte[] { Message[19], Message[20], Message[21], Message[22], Message[23], Message[24], Message[25], Message[26],
                                    Message[27], Message[28], Message[29], Message[30],Message[31], Message[32], Message[33], Message[34]};

                return AsciiBytesToUInt64(ser);
            }
        }

        /// <summary>
        /// The same status field the constructor pushes to DeviceStatus; bits 0x01, 0x02 and 0x80
        /// back the three flags below.
        /// </summary>
        int GetStatuses
        {
            get
            {
                return OptiBusMessage.AsciiBytesToInt(new byte[] { Message[35], Message[36] }, 16);
            }
        }
        public bool GetLockedStatus
        {
            get
            {
                return (GetStatuses & 1) != 0;
            }
        }
        public bool GetNetworkStatus
        {
            get
            {
                return (GetStatuses & 2) != 0;
            }
        }
        public bool GetPblStatus
        {
            get
            {
                return (GetStatuses & 0x80) != 0;
            }
        }
    }


    class OptiStick_SpecialCommand_GetMacAddress_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 34;

        public OptiStick_SpecialCommand_GetMacAddress_MessageReply(List<byte> message) : base(message)
        {

        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }
    }


    public class OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        public int getMessageVersion { get; }
        public int getPblSw_Version { get; }
        public int getPblSw_Revision { get; }
        public int getPblSw_SVN { get; }
        public int getPblSw_Checksum { get; }
        public int getAppSw_Version { get; }
        public int getAppSw_Revision { get; }
        public int getAppSw_SVN { get; }
        public UInt64 getSerialNumber { get; }

        readonly UInt64 _enabledFeaturesUlong;

        /// <summary>
        /// Stays 72 whatever the message version; the assignment inside the version-1 branch sets
        /// the same value.
        /// </summary>
        readonly int MessageLength = 72;

        internal OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply(List<byte> message) : base(message)
        {
            // Message version comes from indices 7 and 8. For any value other than 1, every
            // property and _enabledFeaturesUlong keep their default of zero, so both feature flags
            // read false.
            getMessageVersion = OptiBusMessage.AsciiBytesToInt(message.GetRange(7, 2).ToArray(), 16);
            if (getMessageVersion == 1)
            {
                this.MessageLength = 72;
                // Seven four-character fields run back to back from index 9 to 36, followed by
                // sixteen characters each for the serial number (37 to 52) and the feature word
                // (53 to 68).
                getPblSw_Version = OptiBusMessage.AsciiBytesToInt(message.GetRange(9, 4).ToArray(), 16);
                getPblSw_Revision = OptiBusMessage.AsciiBytesToInt(message.GetRange(13, 4).ToArray(), 16);
                getPblSw_SVN = OptiBusMessage.AsciiBytesToInt(message.GetRange(17, 4).ToArray(), 16);
                getPblSw_Checksum = OptiBusMessage.AsciiBytesToInt(message.GetRange(21, 4).ToArray(), 16);
                getAppSw_Version = OptiBusMessage.AsciiBytesToInt(message.GetRange(25, 4).ToArray(), 16);
                getAppSw_Revision = OptiBusMessage.AsciiBytesToInt(message.GetRange(29, 4).ToArray(), 16);
                getAppSw_SVN = OptiBusMessage.AsciiBytesToInt(message.GetRange(33, 4).ToArray(), 16);
                getSerialNumber = AsciiBytesToUInt64(message.GetRange(37, 16).ToArray());
                _enabledFeaturesUlong = AsciiBytesToUInt64(message.GetRange(53, 16).ToArray());
            }

        }

        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

        /// <summary>
        /// Bit 0x0001 of the feature word; bit 0x0002 below marks parameter-set erase support.
        /// </summary>
        public bool IsSecurityEnabled => (this._enabledFeaturesUlong & 0x0001) != 0;
        public bool IsParameterSetEraseSupported => (this._enabledFeaturesUlong & 0x0002) != 0;
    }


    public class OptiStick_SpecialCommand_EraseOptistickData_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 14;
        /// <summary>
        /// Parsed once in the constructor from the raw list; the five flags below each test one of
        /// its bits.
        /// </summary>
        public readonly ushort WhatOptistickHasDone;

        public OptiStick_SpecialCommand_EraseOptistickData_MessageReply(List<byte> message) : base(message)
        {
            // Four characters at indices 7 to 10 form a 16-bit mask; for 0x8003, IsFormatting,
            // IsErasing_E and IsErasing_P are true and the other two are false.
            WhatOptistickHasDone = (ushort)OptiBusMessage.AsciiBytesToInt(message.GetRange(7, 4).ToArray(), 16);
        }

        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

        public bool IsErasing_E
        {
            get
            {
                return (WhatOptistickHasDone & 0x0001) != 0;
            }
        }

        public bool IsErasing_P
        {
            get
            {
                return (WhatOptistickHasDone & 0x0002) != 0;
            }
        }

        public bool IsErasing_V
        {
            get
            {
                return (WhatOptistickHasDone & 0x0004) != 0;
            }
        }

        public bool IsErasing_PLC
        {
            get
            {
                return (WhatOptistickHasDone & 0x0008) != 0;
            }
        }

        public bool IsFormatting
        {
            get
            {
                // The top bit of the mask, apart from the four low bits that report erasing.
                return (WhatOptistickHasDone & 0x8000) != 0;
            }
        }
    }

    class OptiStick_SpecialCommand_SerialNumber_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 28;

        public OptiStick_SpecialCommand_SerialNumber_MessageReply(List<byte> message) : base(message)
        {

        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

    }

    class OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 50;

        public OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply(List<byte> message) : base(message)
        {

        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }
    }

    class OptiStick_SpecialCommand_SpecialFeatures_MessageReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 16;
        byte Action;
        ushort Flags;

        public OptiStick_SpecialCommand_SpecialFeatures_MessageReply(List<byte> message) : base(message)
        {
            // Action comes from indices 7 and 8 and Flags from 9 to 12; only Flags is exposed,
            // through getSpecialFeatureFlags.
            this.Action = (byte)OptiBusMessage.AsciiBytesToInt(new byte[] { message[7], message[8] }, 16);

            this.Flags = (UInt16)OptiBusMessage.AsciiBytesToInt(new byte[] { message[9], message[10], message[11], message[12] }, 16);
        }


        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

        public UInt16 getSpecialFeatureFlags()
        {
            return Flags;
        }
    }
}
