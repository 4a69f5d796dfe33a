/*
 * Decodes a parameter limit (9–12), then one shared four-character word (13–16) split into Unit
 * and DecimalPlaces. It also decodes the first 16 description bytes (17–32) through
 * Parameter_Helper.GetString.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class PLCUserParameterInformationReply_1_0 : PLCUserParameterInformationReply
	{
        public PLCUserParameterInformationReply_1_0(List<byte> message)
			: base(message)
		{
		}

		public int ParameterLimit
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

		public int Unit
		{
			get 
			{
                byte[] b =
				{
					Message[13], Message[14], Message[15], Message[16]
				};
				// The high byte is the unit and the low byte the decimal places; for example,
				// "0302" gives 0x0302, so Unit is 3 and DecimalPlaces is 2.
				return OptiBusMessage.AsciiBytesToInt(b, 16) >> 8;
			}
		}

		public int DecimalPlaces
		{
			get 
			{
				byte[] b =
				{
					Message[13], Message[14], Message[15], Message[16]
				};
				return OptiBusMessage.AsciiBytesToInt(b, 16) & 0x00FF;
			}
		}

		public string FirstHalfOfDescription
		{
			get 
			{
				byte[] b =  
				{
					Message[17], Message[18], Message[19], Message[20], 
					Message[21], Message[22], Message[23], Message[24],
					Message[25], Message[26], Message[27], Message[28],
					Message[29], Message[30], Message[31], Message[32]
				};
                return new Parameter_Helper().GetString(b);
			}
		}
	}
}
