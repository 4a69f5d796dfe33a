/*
 * Special-command reply for the MAC address. It only requires a frame of exactly 34 bytes and adds
 * no accessors beyond the base sub-command.
 */
using System.Collections.Generic;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_GetMacAddress_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 34;

		public OptiStick_SpecialCommand_GetMacAddress_MessageReply(List<byte> message)
			: base(message)
		{
		}

		protected override void CheckLength()
		{
			if (Message.Count != MessageLength)
			{
				throw new BadOptiBusMessageException();
			}
		}
	}
}
