/*
 * Builds a request frame with no payload. The frame is the start flag, two ASCII characters for
 * the address and two for the command, then a two-byte checksum and the end flag.
 * UpdateMessageType is called once the frame is complete.
 */
using WelriVik.optibus;
using System.Collections.Generic;

namespace WelriVik
{
    public class OptiBusGenericMessage : OptiBusRequestMessage
    {
        public OptiBusGenericMessage(int cmd, int addr) : base(cmd, addr)
        {
            Message = new List<byte>();

            var addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));

            Message.Add(OptiBusMessage.StartFlag);

            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            // checksum starts from index 1 because index 0 is the start flag
            byte[] checksum = GetChecksum(Message.ToArray(), 1, 4);
            Message.Add(checksum[0]);
            Message.Add(checksum[1]);

            Message.Add(optibus.OptiBusMessage.EndFlag);

            UpdateMessageType();
        }
    }
}
