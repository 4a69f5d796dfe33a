/*
 * Wraps a bootloader configure reply. CheckLength rejects any frame that is not exactly 10 bytes,
 * and getReturnedStatus parses the characters at indices 5–6 in base 16.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class OptiStick_BootloaderConfigureMessageReply : OptiBusMessageReply
	{
		public OptiStick_BootloaderConfigureMessageReply(List<byte> message)
			: base(message)
		{
		}

		protected override void CheckLength()
		{
			if (Message.Count != SIZE)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public int getReturnedStatus()
		{
			byte[] b = {Message[5], Message[6]};
			return OptiBusMessage.AsciiBytesToInt(b, 16);
		}

		private static readonly int SIZE = 10;
	}
}
