/*
 * Base for special-command replies. Its CheckLength accepts any length and subclasses override it
 * with fixed sizes. GetSubCommand parses the two characters at indices 5–6 in base 16.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class OptiStick_SpecialCommandsMessageReply : OptiBusMessageReply
	{
		internal OptiStick_SpecialCommandsMessageReply(List<byte> message)
			: base(message)
		{
		}

		protected override void CheckLength()
		{
		}

		public int GetSubCommand
		{
			get
			{
				byte[] b = {Message[5], Message[6]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}
	}
}
