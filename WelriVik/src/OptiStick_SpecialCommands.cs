/*
 * Builds a checksummed special-command frame. It writes the copy-stick start flag, then address,
 * command and sub-command as two ASCII characters each. Next come the optional data bytes, each
 * formatted as two characters like an address or command value, then a checksum over everything
 * after the start flag, then the end flag. When data is null the data section is simply absent.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class OptiStick_SpecialCommands : OptiBusRequestMessage
	{
		public OptiStick_SpecialCommands(int cmd, int addr, int SubCommand, byte[] data)
			: base(cmd, addr)
		{
			Message = new List<byte>();

			byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
			byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
			byte[] SubCommandBytes = GetAsciiBytes(IntToAddressCommandString(SubCommand));
			byte[] dataBytes = null;
			if (data != null)
			{
				// Two characters are reserved for each input byte.
				dataBytes = new byte[data.Length * 2];
			}

			Message.Add(optibus.OptiBusMessage.CopystickStartFlag);
			Message.Add(addrBytes[0]);
			Message.Add(addrBytes[1]);
			Message.Add(cmdBytes[0]);
			Message.Add(cmdBytes[1]);
			Message.Add(SubCommandBytes[0]);
			Message.Add(SubCommandBytes[1]);
			int datapos = 0;
			if (data != null)
			{
				foreach (byte t in data)
				{
					// The byte is widened through char to int so it takes the same two-character
					// formatting path as addr and cmd.
					char charasint = (char)t;
					byte[] bytesforint = GetAsciiBytes(IntToAddressCommandString(
						                   charasint));
					dataBytes[datapos] = bytesforint[0];
					datapos++;
					dataBytes[datapos] = bytesforint[1];
					datapos++;
					// Conversion stops once 40 characters, that is 20 data bytes, have been
					// written.
					if (datapos >= 40)
					{
						break;
					}
				}
				for (int i = 0; i < dataBytes.Length; i++)
				{
					Message.Add(dataBytes[i]);
				}
			}

			// The checksum range starts at index 1 and runs to the end, so it covers the header
			// characters and any data characters.
			byte[] chkSum = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
			Message.Add(chkSum[0]);
			Message.Add(chkSum[1]);
			Message.Add(optibus.OptiBusMessage.EndFlag);
			UpdateMessageType();
		}
	}
}
