/*
 * Decodes one PLC user-parameter payload layout. It reads a four-character register (9–12), a
 * two-character lock condition (13–14) and update counter (15–16), then four-character OLED
 * language index, OLED version, PLC language index and user ID (17–32). The fields are contiguous
 * and end at index 32, within the 36-byte frame the base enforces.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class PLCUserParameterInformationReply_0_0 : PLCUserParameterInformationReply
	{
        public PLCUserParameterInformationReply_0_0(List<byte> message)
			: base(message)
		{
		}

		public int PLCUserParameterRegister
		{
			get
			{
				byte[] b =
				{
					Message[9], Message[10], Message[11], Message[12]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		/// <summary>
		/// Only two characters, so this value and PLCUpdateCounter range from 0 to 255.
		/// </summary>
		public int PLCLockCondition
		{
			get
			{
				byte[] b =
				{
					Message[13], Message[14]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int PLCUpdateCounter
		{
			get
			{
				byte[] b =
				{
					Message[15], Message[16]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int OLEDLanguageIndex
		{
			get
			{
				byte[] b =
				{
					Message[17], Message[18], Message[19], Message[20]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int OLEDVersion
		{
			get
			{
				byte[] b =
				{
					Message[21], Message[22], Message[23], Message[24]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int PLCLanguageIndex
		{
			get
			{
				byte[] b =
				{
					Message[25], Message[26], Message[27], Message[28]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int PLCUserID
		{
			get
			{
				byte[] b =
				{
					Message[29], Message[30], Message[31], Message[32]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}
	}
}
