/*
 * Builds a checksummed bootloader-control frame. It writes the copy-stick start flag, then
 * address, command and action as two ASCII characters each, then a two-byte checksum over those
 * six characters, then the end flag. UpdateMessageType runs only after the frame is complete.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public class OptiStick_BootloaderControl : OptiBusRequestMessage
	{
		public OptiStick_BootloaderControl(int cmd, int addr, int Action)
			: base(cmd, addr)
		{
			Message = new List<byte>();

			byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
			byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
			byte[] ActionBytes = GetAsciiBytes(IntToAddressCommandString(Action));
			Message.Add(optibus.OptiBusMessage.CopystickStartFlag);
			Message.Add(addrBytes[0]);
			Message.Add(addrBytes[1]);
			Message.Add(cmdBytes[0]);
			Message.Add(cmdBytes[1]);
			Message.Add(ActionBytes[0]);
			Message.Add(ActionBytes[1]);
			// Starting at index 1 leaves the start flag out of the checksum, and Count - 1 covers
			// exactly the six ASCII characters added so far.
			byte[] chkSum = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
			Message.Add(chkSum[0]);
			Message.Add(chkSum[1]);
			Message.Add(optibus.OptiBusMessage.EndFlag);
			UpdateMessageType();
		}
	}
}
