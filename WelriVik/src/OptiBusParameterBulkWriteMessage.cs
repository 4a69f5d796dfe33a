/*
 * Builds a bulk parameter write request frame: a start flag, the ASCII-encoded address, command
 * and index, the caller's data bytes unchanged, then a two-byte checksum and an end flag. Address
 * 255 selects the Copystick start flag instead of the normal one. Any failure while adding the
 * checksum or end flag is rethrown as BadOptiBusMessageException.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVik.optibus;
namespace WelriVik
{
	class OptiBusParameterBulkWriteMessage : OptiBusRequestMessage
	{
		public OptiBusParameterBulkWriteMessage (int cmd, int addr, int index, byte[] data) : base (cmd, addr)
		{
			Message = new List<byte> ();

			byte[] addrBytes = GetAsciiBytes (IntToAddressCommandString (addr));
			byte[] cmdBytes = GetAsciiBytes (IntToAddressCommandString (cmd));
			byte[] indexBytes = GetAsciiBytes (IntToAddressCommandString (index));

			Message.Add (addr == 255 ? OptiBusMessage.CopystickStartFlag : OptiBusMessage.StartFlag);
			Message.Add (addrBytes [0]);
			Message.Add (addrBytes [1]);
			Message.Add (cmdBytes [0]);
			Message.Add (cmdBytes [1]);
			Message.Add (indexBytes [0]);
			Message.Add (indexBytes [1]);

			foreach (byte databyte in data) {
				Message.Add (databyte);
			}

			try {
				// The checksum starts at position 1, so the start flag is left out, and uses the
				// fixed bound 38 rather than the current message length.
				byte[] chksum = GetChecksum (Message.ToArray (), 1, 38);

				Message.Add (chksum [0]);
				Message.Add (chksum [1]);
				Message.Add (OptiBusMessage.EndFlag);
				UpdateMessageType ();
			} catch {
				throw new BadOptiBusMessageException ();
			}
		}
	}
}
