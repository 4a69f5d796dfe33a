/*
 * Decodes an E-drive rating-information reply of exactly 32 bytes into drive size, voltage, phase,
 * power and software fields. Each field is taken from fixed character positions and passed to
 * AsciiBytesToInt with base 16. Positions 5 to 8 are read both as one combined code and as single
 * characters, so the phase getters test bits of the combined value. getAllRatingInfo gathers all
 * of these into a RatingInfoReplyObject tagged as an E drive.
 */
using System.Collections.Generic;
using WelriVik.optibus;
namespace WelriVik
{
	public class OptiBusRatingInfo_E_drive_MessageReply : OptiBusMessageReply
	{
		private static readonly int E2_MESSAGE_SIZE = 32;


		public OptiBusRatingInfo_E_drive_MessageReply (List<byte> message) : base (message)
		{
		}

		protected override void CheckLength ()
		{
			if (Message.Count != E2_MESSAGE_SIZE) {
				throw new BadOptiBusMessageException ();
			}
		}

		public int getDriveSizeAndPowerRating()
		{
			return OptiBusMessage.AsciiBytesToInt(new byte [] { Message [5], Message[6], Message[7], Message[8] }, 16);
		}

		public int getDriveSize ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [5] }, 16);
		}

        #region Voltage

        public int getVoltageIndex ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [6] }, 16);
		}

		public string getVoltageRating ()
		{
			switch (getVoltageIndex ()) {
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
        #endregion

        #region PhaseIn
        public int getPhaseIn()
		{
			// With each character read as one base-16 digit, bit 0x40 sits in the digit from
			// Message[7]. For example, digit 4 there sets 0x40 and gives single-phase input, while
			// digit 2 leaves it clear and gives 3.
			if ((getDriveSizeAndPowerRating() & 0x40) == 0) 
			{
				return 3;
			}
			return 1;
		}
        #endregion

        #region Power
        /// <summary>
        /// An even units-phases digit means kW, so 9 gives false.
        /// </summary>
        public bool isKW()
        {
            //8, 10, 12, 14
            return getUnitsPhases() % 2 == 0;
		}
		#endregion

		public int getPhaseOut()
		{
			// Returns the raw masked bit, 0 or 0x20, not a phase count; getAllRatingInfo turns 0
			// into 3 and 0x20 into 1.
			return getDriveSizeAndPowerRating() & 0x20;
		}

		private int getUnitsPhases()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [7] }, 16);
		}

        public int getPowerIndex ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [8] }, 16);
		}

		
		public int getDrivePowerRating ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [9], Message [10], Message [11], Message [12] }, 16);
		}

        public decimal getIOSoftwareVersion()
        {
            // The cast to decimal comes before the division so two decimal places survive: a raw
            // value of 291 gives 2.91.
            return (decimal)OptiBusMessage.AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) / 100;
           
        }

        public int getIOSoftwareChecksum ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [17], Message [18], Message [19], Message [20] }, 16);
		}

        public int getPowerSoftwareVersion()
        {
            return OptiBusMessage.AsciiBytesToInt(new byte[] { Message[21], Message[22], Message[23], Message[24] }, 16);
        }

        public int getPowerSoftwareChecksum ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [25], Message[26] , Message[27], Message[28] }, 16);
		}

        public RatingInfoReplyObject getAllRatingInfo(int DriveTypeCode, bool isBleSupported)
        {
            // DriveTypeCode.GetDriveType is an extension on the int code that also takes the
            // software version, the combined code from positions 5 to 8 and the BLE flag.
            return new RatingInfoReplyObject()
            {
                softWareVersion = getIOSoftwareVersion(),
                driveTypeString = DriveTypeCode.GetDriveType(getIOSoftwareVersion(), getDriveSizeAndPowerRating(), isBleSupported),
                driveTypeNumber = DriveTypeCode,
                driveSize = getDriveSize().ToString(),
                outphase = (getPhaseOut() == 0 ? 3 : 1).ToString(),
                InPhase = getPhaseIn().ToString(),
                driveEnumType = DriveTypeEnum.Edrive,
                iskW = isKW(),
                voltage = getVoltageRating(),
                driveCode = getDriveSizeAndPowerRating()

            };
        }
    }
}
