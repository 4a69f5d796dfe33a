/*
 * Decodes the second part of a parameter description by passing the 24 bytes at indices 9–32 to
 * Parameter_Helper.GetString. FirstHalfOfDescription in the 1_0 reply covers 16 bytes.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class PLCUserParameterInformationReply_1_1 : PLCUserParameterInformationReply
	{
        public PLCUserParameterInformationReply_1_1(List<byte> message)
			: base(message)
		{
		}

		public string SecondHalfOfDescription
		{
			get 
			{
				byte[] b =  
				{
					Message[9], Message[10], Message[11], Message[12], 
					Message[13], Message[14], Message[15], Message[16],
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
