/*
 * Builds a speed-reference request: the start flag, the two-character ASCII address and command,
 * then the speed. The speed is formatted by IntToSpeedString and split into two two-character
 * halves. A checksum and the end flag follow. The checksum covers position 1 up to the last byte
 * added, so the start flag is left out.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVik.optibus;
using WelriVik.optibus.exceptions;
namespace WelriVik
{
	class OptiBusSpeedReferenceMessage : OptiBusRequestMessage
	{
		public OptiBusSpeedReferenceMessage(int cmd, int addr, short speedRef) : base (cmd, addr)
		{
            Message = new List<byte>();

            byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            string speedString = IntToSpeedString(speedRef);
            // Substring(2, 2) needs the speed string to be at least four characters long;
            // otherwise it throws ArgumentOutOfRangeException.
            string b1 = speedString.Substring(0, 2);
            string b2 = speedString.Substring(2, 2);
            byte[] speed1 = GetAsciiBytes(b1);
            byte[] speed2 = GetAsciiBytes(b2);
            //1b-03-[FF ADDR] [FF CMD] [BYTE 1 MS Nibble][BYTE 1 LS Nibble][BYTE 2 MS Nibble][BYTE 2 LS Nibble]BCC1 BCC2  1B

            Message.Add(OptiBusMessage.StartFlag);
            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);
            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);
            Message.Add(speed1[0]);
            Message.Add(speed1[1]);
            Message.Add(speed2[0]);
            Message.Add(speed2[1]);

            byte[] chksum = GetChecksum(Message.ToArray(), 1, Message.Count-1);

            Message.Add(chksum[0]);
            Message.Add(chksum[1]);
            Message.Add(OptiBusMessage.EndFlag);
            UpdateMessageType();
        }

    }
}
