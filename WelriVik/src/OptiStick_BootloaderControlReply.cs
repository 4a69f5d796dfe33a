/*
 * Wraps a bootloader-control reply and exposes no fields of its own. It throws
 * BadOptiBusMessageException unless the frame is exactly 10 bytes.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class OptiStick_BootloaderControlReply : OptiBusMessageReply
	{
		public OptiStick_BootloaderControlReply(List<byte> message)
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

		private static readonly int SIZE = 10;
	}
}
