/*
 * Parses the 16-byte special-features reply. It reads an action byte from the two characters at
 * 7–8 and a 16-bit flag word from the four characters at 9–12. Only the flag word is readable,
 * through getSpecialFeatureFlags.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_SpecialFeatures_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 16;

		public OptiStick_SpecialCommand_SpecialFeatures_MessageReply(
			List<byte> message) : base(message)
		{
			byte[] ActionBytes = {message[7], message[8]};
			Action = (byte)OptiBusMessage.AsciiBytesToInt(ActionBytes, 16);
			byte[] FlagsBytes = {
				message[9], message[10], message[11], message[12]
			};
			Flags = (ushort)OptiBusMessage.AsciiBytesToInt(FlagsBytes, 16);
		}

		protected override void CheckLength()
		{
			if (Message.Count != MessageLength)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public ushort getSpecialFeatureFlags()
		{
			return this.Flags;
		}

		byte Action;
		ushort Flags;
	}
}
