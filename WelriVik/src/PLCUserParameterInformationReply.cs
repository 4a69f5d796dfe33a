/*
 * Base reply for PLC user-parameter information. Frames must be exactly 36 bytes. Index1 and
 * Index2 parse the echoed indices at 5–6 and 7–8, and subclasses decode the payload that starts at
 * index 9.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class PLCUserParameterInformationReply : OptiBusMessageReply
	{
		public PLCUserParameterInformationReply(List<byte> message)
			: base(message)
		{
		}

		protected override void CheckLength()
		{
			if (Message.Count != MESSAGE_SIZE)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public int Index1
		{
			get
			{
				byte[] b = {Message[5], Message[6]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int Index2
		{
			get
			{
				byte[] b = {Message[7], Message[8]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		static readonly int MESSAGE_SIZE = 36;
	}
}
