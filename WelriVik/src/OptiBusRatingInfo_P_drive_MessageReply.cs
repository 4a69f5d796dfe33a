/*
 * Decodes a P-drive rating-information reply of exactly 38 bytes. It uses the same positions as
 * the E-drive reply for size, voltage, phases, power index and software fields. It adds OEM
 * customer, I/O and MC variant, power units and power rating. Every getter reads fixed character
 * positions and passes them to AsciiBytesToInt with base 16, and CheckLength rejects any other
 * frame size. getAllRatingInfo bundles the decoded values into a RatingInfoReplyObject.
 */
using System.Collections.Generic;
using WelriVik.optibus;
namespace WelriVik
{
	public class OptiBusRatingInfo_P_drive_MessageReply : OptiBusMessageReply
	{
        private static readonly int P2_MESSAGE_SIZE = 38;

        public OptiBusRatingInfo_P_drive_MessageReply (List<byte> message) : base (message)
		{
		}

		protected override void CheckLength ()
		{
            if (Message.Count != P2_MESSAGE_SIZE)
            {
				throw new BadOptiBusMessageException ();
			}
		}

		#region DriveSize
		public int getDriveSizeAndPowerRating()
		{
			return OptiBusMessage.AsciiBytesToInt(new byte [] { Message [5], Message[6], Message[7], Message[8] }, 16);
		}

		public int getDriveSize ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [5] }, 16);
		}
		#endregion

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
			// Tests bit 0x40 of the combined four-character code from positions 5 to 8; set means
			// single-phase input, clear means three-phase.
			if ((getDriveSizeAndPowerRating() & 0x40) == 0) 
			{
				return 3;
			}
			return 1;
		}
		#endregion

		#region Power
		public bool isKW()
		{
			//8, 10, 12, 14
			return getPhases() % 2 == 0;
		}
		#endregion

		public int getPhaseOut()
		{
			int unitsPhases = getPhases ();
			// Output phase comes from the units-phases digit alone, not from a bit of the combined
			// code as in the E-drive reply. Values 0, 1, 4 and 5 give 3 phases, while 2 or 6, for
			// example, give 1.
			if (unitsPhases == 0 || unitsPhases == 1 || unitsPhases == 4 || unitsPhases == 5) {
				return 3;
			} else {
				return 1;
			}
		}

		public int getPhases()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [7] }, 16);
		}

        public int getPowerIndex ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [8] }, 16);
		}

		public int getOEMCustomer ()
		{
			// Message[9] is not read by any getter; the OEM customer and variant fields are single
			// characters at positions 10, 11 and 12.
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [10] }, 16);
		}

		public int getDriveIOVariant ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [11] }, 16);
		}

		public int getDriveMCVariant ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [12] }, 16);
		}

        public decimal getIOSoftwareVersion()
        {
            // The value is divided by 100 as a decimal, so a raw 1050 reads as 10.50.
            return (decimal)OptiBusMessage.AsciiBytesToInt(new byte[] { Message[13], Message[14], Message[15], Message[16] }, 16) / 100;

        }
        public int getIOSoftwareChecksum ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [17], Message [18], Message [19], Message [20] }, 16);
		}

		public int getPowerSoftwareVersion()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [21], Message [22], Message [23], Message [24] }, 16);
		}

		public int getPowerSoftwareChecksum ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [25], Message[26] , Message[27], Message[28] }, 16);
		}

		public int getPowerUnits ()
		{
			// Power units take two characters and power rating takes four, together filling
			// positions 29 to 34.
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [29], Message[30] }, 16);
		}

		public int getPowerRating ()
		{
			return OptiBusMessage.AsciiBytesToInt (new byte [] { Message [31], Message[32], Message [33], Message[34] }, 16);
		}

		public void logmessage()
		{
		    for (var i = 1; i < 36; i++)
		    {
		        byte[] a = new[] { Message[i] };
		    }
        }

        public RatingInfoReplyObject getAllRatingInfo(int DriveTypeCode, bool isBleSupported)
        {
            // Unlike the E-drive version, outphase is already a phase count from getPhaseOut, and
            // driveEnumType is not assigned here.
            return new RatingInfoReplyObject()
            {
                softWareVersion = getIOSoftwareVersion(),
                driveTypeString = DriveTypeCode.GetDriveType(getIOSoftwareVersion(), getDriveSizeAndPowerRating(), isBleSupported),
                
                driveTypeNumber = DriveTypeCode,
                driveSize = getDriveSize().ToString(),
                outphase = getPhaseOut().ToString(),
                InPhase = getPhaseIn().ToString(),
                iskW = isKW(),
                voltage = getVoltageRating(),
                driveCode = getDriveSizeAndPowerRating(),
            };

        }


    }
}
