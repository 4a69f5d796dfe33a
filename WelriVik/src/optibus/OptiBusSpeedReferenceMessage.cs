/*
 * Builds a speed reference request frame: start flag, two address characters, two command
 * characters, four speed characters, a two-byte checksum and end flag, twelve bytes in all.
 * Message is set to a new list here and filled in frame order.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    class OptiBusSpeedReferenceMessage : OptiBusRequestMessage
    {
        public OptiBusSpeedReferenceMessage(int cmd, int addr, short speedRef) : base(cmd, addr)
        {
            Message = new List<byte>();
            byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            // The speed string is split into two-character high and low halves; it must be at
            // least four characters long or Substring throws.
            string speedStr = IntToSpeedString(speedRef);
            string speedHigh = speedStr.Substring(0, 2);
            string speedLow = speedStr.Substring(2, 2);
            byte[] speedHighBytes = GetAsciiBytes(speedHigh);
            byte[] speedLowBytes = GetAsciiBytes(speedLow);

            Message.Add(OptiBusMessage.StartFlag);

            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(speedHighBytes[0]);
            Message.Add(speedHighBytes[1]);
            Message.Add(speedLowBytes[0]);
            Message.Add(speedLowBytes[1]);

            // The checksum is computed from the list so far with arguments 1 and Count - 1, before
            // the checksum and end flag are appended.
            byte[] chk = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(chk[0]);
            Message.Add(chk[1]);

            Message.Add(OptiBusMessage.EndFlag);

            UpdateMessageType();
        }
    }
}
