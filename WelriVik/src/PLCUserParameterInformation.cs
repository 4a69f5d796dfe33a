/*
 * Builds a PLC user-parameter information request. It writes the standard start flag (not the
 * copy-stick one), then address, command and the two indices as two ASCII characters each, then a
 * checksum, then the end flag.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class PLCUserParameterInformation : OptiBusRequestMessage
	{
		public PLCUserParameterInformation(int cmd, int addr, int index1, int index2)
			: base(cmd, addr)
		{
			Message = new List<byte>();

			byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
			byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
			byte[] index1Bytes = GetAsciiBytes(IntToAddressCommandString(index1));
			byte[] index2Bytes = GetAsciiBytes(IntToAddressCommandString(index2));

			Message.Add(OptiBusMessage.StartFlag);
			Message.Add(addrBytes[0]);
			Message.Add(addrBytes[1]);
			Message.Add(cmdBytes[0]);
			Message.Add(cmdBytes[1]);
			Message.Add(index1Bytes[0]);
			Message.Add(index1Bytes[1]);
			Message.Add(index2Bytes[0]);
			Message.Add(index2Bytes[1]);

			// The fixed length 8 equals the eight ASCII characters after the start flag, so adding
			// a field means changing this count.
			byte[] chkSum = GetChecksum(Message.ToArray(), 1, 8);
			Message.Add(chkSum[0]);
			Message.Add(chkSum[1]);
			Message.Add(OptiBusMessage.EndFlag);
			UpdateMessageType();
		}
	}
}
