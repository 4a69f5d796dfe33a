/*
 * Parses an E drive rating info reply, which must be exactly 32 bytes, by reading fixed offsets.
 * Each getter passes one or more message bytes to AsciiBytesToInt with radix 16. The drive size,
 * voltage index, units/phases value and power index each take one byte, and bytes 5–8 read
 * together form the drive code whose bits give the phase counts. getAllRatingInfo calls the
 * getters and packs their results into a RatingInfoReplyObject, along with the caller's drive type
 * code, BLE flag and default parameter index.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusRatingInfo_E_drive_MessageReply : OptiBusMessageReply
    {
        // There are two message type for raiting info messages.
        // This is the E drive message type

        static readonly int E2_MESSAGE_SIZE = 32;

        

        public OptiBusRatingInfo_E_drive_MessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            // Only a 32-byte reply passes, and no getter reads an index above 28.
            if (Message.Count != E2_MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        /// <summary>
        /// Bytes 5–8 are decoded as one value that overlaps the single-byte fields below: size,
        /// voltage, units/phases and power index. It is the code whose bits getPhaseIn and
        /// getPhaseOut test, and GetDriveType also receives it.
        /// </summary>
        public int getDriveSizeAndPowerRating() => AsciiBytesToInt(new byte[] { Message[5], Message[6], Message[7], Message[8] }, 16);

        public int getDriveSize() => AsciiBytesToInt(new byte[] { Message[5] }, 16);

        public int getVoltageIndex() => AsciiBytesToInt(new byte[] { Message[6] }, 16);

        public string getVoltageRating()
        {
            // Indexes 0–6 map to labels; any other decoded value, e.g. 7, gives "Invalid Voltage".
            switch (getVoltageIndex())
            {

                case 0: return "115V";
                case 1: return "115V(VD)";
                case 2: return "230V";
                case 3: return "400V";
                case 4: return "400/460V";
                case 5: return "525V";
                case 6: return "600V";
                default: return "Invalid Voltage";

            }
        }

        public int getPhaseIn()
        {
            // If bit 0x40 of the drive code is clear, the input is three-phase; a code of 0x1240
            // has the bit set, so 1 is returned.
            if ((getDriveSizeAndPowerRating() & 0x0040) == 0) return 3;
            return 1;
        }

        public bool isKW()
        {
            // An even units/phases value counts as kW; e.g. 2 gives true and 3 gives false.
            return getUnitsPhases() % 2 == 0;
        }

        /// <summary>
        /// Returns the masked bit itself, 0 or 0x20, not a phase count; getAllRatingInfo turns 0
        /// into 3 and 0x20 into 1.
        /// </summary>
        public int getPhaseOut() => getDriveSizeAndPowerRating() & 0x0020;

        private int getUnitsPhases() => AsciiBytesToInt(new byte[] { Message[7] }, 16);

        public int getPowerIndex() => AsciiBytesToInt(new byte[] { Message[8] }, 16);

        public int getDrivePowerRating() => AsciiBytesToInt(new byte[] { Message[9], Message[10], Message[11], Message[12] }, 16);

        /// <summary>
        /// The decoded value is divided by 100, so 250 becomes 2.50; the power software version
        /// below is not scaled.
        /// </summary>
        public decimal getIOSoftwareVersion() => AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) / 100m;

        public int getIOSoftwareChecksum() => AsciiBytesToInt(new byte[] { Message[17], Message[18], Message[19], Message[20] }, 16);

        public int getPowerSoftwareVersion() => AsciiBytesToInt(new byte[] { Message[21], Message[22], Message[23], Message[24] }, 16);

        public int getPowerSoftwareChecksum() => AsciiBytesToInt(new byte[] { Message[25], Message[26], Message[27], Message[28] }, 16);

        /// <summary>
        /// getIOSoftwareVersion and getDriveSizeAndPowerRating are decoded again at each use, and
        /// the result is tagged as an E drive.
        /// </summary>
        public RatingInfoReplyObject getAllRatingInfo(
            int DriveTypeCode, bool isBleSupported, 
            int defaultParameterIndex)
            => new RatingInfoReplyObject
            {
                softWareVersion = getIOSoftwareVersion(),
                driveTypeString = WelriVik.optibus.DriveTypeCode.GetDriveType(DriveTypeCode, getIOSoftwareVersion(), getDriveSizeAndPowerRating(), isBleSupported, defaultParameterIndex),
                driveTypeNumber = DriveTypeCode,
                driveSize = getDriveSize().ToString(),
                outphase = (getPhaseOut() == 0 ? 3 : 1).ToString(),
                InPhase = getPhaseIn().ToString(),
                driveEnumType = Screens.DriveTypeEnum.Edrive,
                iskW = isKW(),
                voltage = getVoltageRating(),
                driveCode = getDriveSizeAndPowerRating()
            };
    }
}
