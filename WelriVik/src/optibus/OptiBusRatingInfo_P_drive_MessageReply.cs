/*
 * Parses a P drive rating info reply, which must be exactly 38 bytes, by reading fixed offsets
 * with AsciiBytesToInt in radix 16. Bytes 5–8 and 13–28 sit at the same offsets as in the E drive
 * reply. Bytes 10–12 hold the OEM customer and the IO and MC variant digits, and bytes 29–34 add
 * power units and power rating. Output phases come from the single phases byte at offset 7 rather
 * than from a bit of the drive code. getAllRatingInfo gathers the getters into a
 * RatingInfoReplyObject with the caller's drive type code, BLE flag and default index.
 */
using WelriVik.Screens;
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusRatingInfo_P_drive_MessageReply : OptiBusMessageReply
    {

        // There are two message type for raiting info messages.
        // This is the P drive message type

        static readonly int P2_MESSAGE_SIZE = 38;

        public OptiBusRatingInfo_P_drive_MessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            // Only a 38-byte reply passes; the highest index any getter reads is 34.
            if (Message.Count != P2_MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        /// <summary>
        /// Bytes 5–8 form one code spanning drive size, voltage index, phases and power index.
        /// getPhaseIn tests bit 0x40 of it, and GetDriveType also receives it.
        /// </summary>
        public int getDriveSizeAndPowerRating() => AsciiBytesToInt(new byte[] { Message[5], Message[6], Message[7], Message[8] }, 16);

        public int getDriveSize() => AsciiBytesToInt(new byte[] { Message[5] }, 16);

        public int getVoltageIndex() => AsciiBytesToInt(new byte[] { Message[6] }, 16);

        public string getVoltageRating()
        {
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
            // If bit 0x40 is clear, the input is three-phase; e.g. a code of 0x2300 gives 3.
            if ((getDriveSizeAndPowerRating() & 0x0040) == 0) return 3;
            return 1;
        }

        public bool isKW()
        {
            // The same phases byte drives both kW/HP and output phases: even values are kW, so 4
            // means kW with three-phase output.
            return getPhases() % 2 == 0;
        }

        public int getPhaseOut()
        {
            int phases = getPhases();
            // Phases values 0, 1, 4 and 5 mean three-phase output; 2, 3 and anything from 6 up
            // give 1.
            if ((0 <= phases && phases <= 1) || ((4 <= phases) && (phases <= 5)))
                return 3;
            return 1;

        }

        public int getPhases() => AsciiBytesToInt(new byte[] { Message[7] }, 16);

        public int getPowerIndex() => AsciiBytesToInt(new byte[] { Message[8] }, 16);

        public int getOEMCustomer() => AsciiBytesToInt(new byte[] { Message[10] }, 16);

        public int getDriveIOVariant() => AsciiBytesToInt(new byte[] { Message[11] }, 16);

        public int getDriveMCVariant() => AsciiBytesToInt(new byte[] { Message[12] }, 16);

        /// <summary>
        /// The decoded value is divided by 100, so 312 reads as 3.12.
        /// </summary>
        public decimal getIOSoftwareVersion() => AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) / 100m;

        public int getIOSoftwareChecksum() => AsciiBytesToInt(new byte[] { Message[17], Message[18], Message[19], Message[20] }, 16);

        public int getPowerSoftwareVersion() => AsciiBytesToInt(new byte[] { Message[21], Message[22], Message[23], Message[24] }, 16);

        public int getPowerSoftwareChecksum() => AsciiBytesToInt(new byte[] { Message[25], Message[26], Message[27], Message[28] }, 16);

        public int getPowerUnits() => AsciiBytesToInt(new byte[] { Message[29], Message[30] }, 16);

        public int getPowerRating() => AsciiBytesToInt(new byte[] { Message[31], Message[32], Message[33], Message[34] }, 16);

        public void logmessage()
        {
            byte[] data;
            for (int i = 1; i < 36; i++)
            {
                data = new byte[] { Message[i] };
            }
        }

        public RatingInfoReplyObject getAllRatingInfo(
            int DriveTypeCode, 
            bool isBleSupported, 
            int driveDefaultIndex)
        {
            // outphase uses getPhaseOut directly, since here it already returns 3 or 1.
            return new RatingInfoReplyObject
            {
                softWareVersion = getIOSoftwareVersion(),
                driveTypeString = WelriVik.optibus.DriveTypeCode.GetDriveType(DriveTypeCode, getIOSoftwareVersion(), getDriveSizeAndPowerRating(), isBleSupported, driveDefaultIndex),
                driveTypeNumber = DriveTypeCode,
                driveSize = getDriveSize().ToString(),
                outphase = getPhaseOut().ToString(),
                InPhase = getPhaseIn().ToString(),
                iskW = isKW(),
                voltage = getVoltageRating(),
                driveCode = getDriveSizeAndPowerRating()
            };
        }
    }
}
