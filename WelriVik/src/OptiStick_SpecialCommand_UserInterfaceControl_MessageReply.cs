/*
 * Special-command reply for user-interface control. It only requires a frame of exactly 36 bytes
 * and adds no accessors beyond the base sub-command.
 */
using System.Collections.Generic;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_UserInterfaceControl_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 36;

		public OptiStick_SpecialCommand_UserInterfaceControl_MessageReply(List<byte> message)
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
