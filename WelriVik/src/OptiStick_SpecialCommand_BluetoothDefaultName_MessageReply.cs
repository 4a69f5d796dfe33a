/*
 * Special-command reply for the Bluetooth default name. It only requires a total length of exactly
 * 50 bytes and adds nothing beyond the base sub-command accessor.
 */
using System.Collections.Generic;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 50;

		public OptiStick_SpecialCommand_BluetoothDefaultName_MessageReply(List<byte> message)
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
