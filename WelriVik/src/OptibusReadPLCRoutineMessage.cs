/*
 * Builds a request to read a PLC routine block. It adds the start flag, the ASCII address, command
 * and index, and the data bytes as given. A checksum over everything after the start flag and an
 * end flag close the frame. Unlike the bulk write, it always uses the normal start flag and lets
 * checksum errors propagate unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVik.optibus;
using WelriVik.optibus.exceptions;
namespace WelriVik
{
	class OptibusReadPLCRoutineMessage : OptiBusRequestMessage
	{
		public OptibusReadPLCRoutineMessage (int cmd, int addr, int index, byte[] data) : base (cmd, addr)
		{
			Message = new List<byte> ();

			byte[] addrBytes = GetAsciiBytes (IntToAddressCommandString (addr));
			byte[] cmdBytes = GetAsciiBytes (IntToAddressCommandString (cmd));
			//1b-03-[FF ADDR] [FF CMD] [FF INDEX] [FF ...DATA] [FF CHKSUM1] [FF CHKSUM2] 1B

			byte[] indexBytes = GetAsciiBytes (IntToAddressCommandString (index));

			Message.Add (OptiBusMessage.StartFlag);
			Message.Add (addrBytes [0]);
			Message.Add (addrBytes [1]);
			Message.Add (cmdBytes [0]);
			Message.Add (cmdBytes [1]);
			Message.Add (indexBytes [0]);
			Message.Add (indexBytes [1]);

			foreach (byte databyte in data) {
				Message.Add (databyte);
			}

			byte[] chksum = GetChecksum (Message.ToArray (), 1, Message.Count - 1);
			
			Message.Add (chksum [0]);
			Message.Add (chksum [1]);
			Message.Add (OptiBusMessage.EndFlag);
			UpdateMessageType ();
		}
	}
}
