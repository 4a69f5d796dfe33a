/*
 * Special-command reply for the serial number. It only requires a frame of exactly 28 bytes and
 * adds no accessors beyond the base sub-command.
 */
using System.Collections.Generic;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_SerialNumber_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 28;

		public OptiStick_SpecialCommand_SerialNumber_MessageReply(List<byte> message)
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
