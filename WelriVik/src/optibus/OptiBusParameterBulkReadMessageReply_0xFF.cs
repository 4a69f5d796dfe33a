/*
 * Reads drive identification fields from the payload of a bulk-read reply. The field layout
 * depends on whether the command is 23: each getter picks a different 4-character hex group from
 * positions 7 to 38 in the two layouts, and some fields exist in only one layout. getAllRatingInfo
 * combines these getters with bit fields of the size word into a RatingInfoReplyObject.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusParameterBulkReadMessageReply_0xFF : OptiBusParameterBulkReadMessageReply
    {
        private bool isEDrive;
        public OptiBusParameterBulkReadMessageReply_0xFF(List<byte> message) : base(message)
        {
            // Fixed once, after the base constructor has validated the frame. Every getter
            // branches on it.
            this.isEDrive = GetCommand() == 23;
        }


        public int GetDriveId
        {
            get
            {
                if (isEDrive)
                {
                    // In the command-23 layout the identifier comes before the size word, and in
                    // the other layout after it. The two getters therefore swap positions 7 to 10
                    // and 11 to 14.
                    return AsciiBytesToInt(new byte[] { Message[7], Message[8], Message[9], Message[10] }, 16);
                }
                return AsciiBytesToInt(new byte[] { Message[11], Message[12], Message[13], Message[14] }, 16);
            }
        }

        public int GetDriveSizeAndIfo
        {
            get
            {
                if (isEDrive)
                {
                    return AsciiBytesToInt(new byte[] { Message[11], Message[12], Message[13], Message[14] }, 16);
                }
                return AsciiBytesToInt(new byte[] { Message[7], Message[8], Message[9], Message[10] }, 16);
            }
        }

        public float GetIoFirmwareVersion
        {
            get
            {
                if (isEDrive)
                {
                    // The version is stored times 100. For example, the hex text 01F4 is 500 and
                    // gives 5.00.
                    return AsciiBytesToInt(new byte[] { Message[19], Message[20], Message[21], Message[22] }, 16) / 100.0f;
                }
                return AsciiBytesToInt(new byte[] { Message[15], Message[16], Message[17], Message[18] }, 16) / 100.0f;
            }
        }

        public int GetIoChecksum
        {
            get
            {
                if (isEDrive)
                {
                    return AsciiBytesToInt(new byte[] { Message[23], Message[24], Message[25], Message[26] }, 16);
                }
                return AsciiBytesToInt(new byte[] { Message[19], Message[20], Message[21], Message[22] }, 16);
            }
        }

        public float GetPowerStageFirmwareVersion
        {
            get
            {
                if (isEDrive)
                {
                    return AsciiBytesToInt(new byte[] { Message[27], Message[28], Message[29], Message[30] }, 16) / 100.0f;
                }
                return AsciiBytesToInt(new byte[] { Message[23], Message[24], Message[25], Message[26] }, 16) / 100.0f;
            }
        }

        public int GetPowerChecksum
        {
            get
            {
                if (isEDrive)
                {
                    return AsciiBytesToInt(new byte[] { Message[31], Message[32], Message[33], Message[34] }, 16);
                }
                return AsciiBytesToInt(new byte[] { Message[27], Message[28], Message[29], Message[30] }, 16);
            }
        }

        public bool GetIsKw
        {
            get
            {
                if (isEDrive)
                {
                    // Returns true only when the selected group parses to zero.
                    return AsciiBytesToInt(new byte[] { Message[15], Message[16], Message[17], Message[18] }, 16) == 0x0;
                }
                return AsciiBytesToInt(new byte[] { Message[31], Message[32], Message[33], Message[34] }, 16) == 0x0;
            }
        }

        public int GetPlcId
        {
            get
            {
                if (isEDrive)
                {
                    // The command-23 layout has no PLC identifier, so this getter returns 0 there.
                    return 0;
                }
                return AsciiBytesToInt(new byte[] { Message[35], Message[36], Message[37], Message[38] }, 16);
            }
        }

        public int GetDefaultParameterIndex
        {
            get
            {
                if (isEDrive)
                {
                    // Only the command-23 layout carries this field, as a 2-character group.
                    return AsciiBytesToInt(new byte[] { Message[35], Message[36] }, 16);
                }
                return 0;
            }
        }

        public float GetPowerRating
        {
            get
            {
                if (isEDrive)
                {
                    // Also stored times 100: hex text 64 is 100 and gives 1.00.
                    return AsciiBytesToInt(new byte[] { Message[37], Message[38] }, 16) / 100.0f;
                }
                return 0.00f;
            }
        }


        public RatingInfoReplyObject getAllRatingInfo(int DriveTypeCode, bool isBleSupported)
        {
            // DriveTypeCode is qualified with its namespace because the parameter of the same name
            // would otherwise hide the type. outphase is "3" when bit 0x20 of the size word is
            // clear and "1" when it is set. driveEnumType is always Edrive, whatever the command.
            return new RatingInfoReplyObject
            {
                softWareVersion = (decimal)GetIoFirmwareVersion,
                driveTypeString = optibus.DriveTypeCode.GetDriveType(DriveTypeCode, (decimal)GetIoFirmwareVersion, GetDriveSizeAndIfo, isBleSupported, GetDefaultParameterIndex),

                driveTypeNumber = DriveTypeCode,
                driveSize = getDriveSize().ToString(),
                outphase = (getPhaseOut() == 0 ? 3 : 1).ToString(),
                InPhase = getPhaseIn().ToString(),
                driveEnumType = WelriVik.Screens.DriveTypeEnum.Edrive,
                iskW = GetIsKw,
                voltage = getVoltageRating(),
                driveCode = GetDriveSizeAndIfo
            };
        }

        /// <summary>
        /// Reads the top digit of the size word, which holds the drive frame size (0x2203 gives 2).
        /// </summary>
        public int getDriveSize()
        {
            return (GetDriveSizeAndIfo & 0xF000) >> 12;
        }

        public int getPhaseOut()
        {
            // Returns the masked bit itself, 0x20 or 0, not 0 or 1. For example, 0x2223 gives
            // 0x20.
            return GetDriveSizeAndIfo & 0x20;
        }

        public int getPhaseIn()
        {
            // Bit 0x40 clear means three-phase input and set means single-phase input. For
            // example, 0x2203 gives 3.
            if ((GetDriveSizeAndIfo & 0x40) == 0x0)
            {
                return 3;
            }
            return 1;
        }

        public string getVoltageRating()
        {
            // Uses the second hex digit of the size word. For example, 0x2203 gives 2, which maps
            // to "230V".
            switch ((GetDriveSizeAndIfo & 0x0F00) >> 8)
            {
                case 0x000:
                    return "115V";
                case 0x001:
                    return "115V(VD)";
                case 0x002:
                    return "230V";
                case 0x003:
                    return "400V";
                case 0x004:
                    return "400/460V";
                case 0x005:
                    return "525V";
                case 0x006:
                    return "600V";
                default:
                    return "Invalid Voltage";
            }
        }
    }
}
