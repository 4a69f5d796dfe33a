/*
 * Builds an eight-byte request frame: the '*' start flag, then address and command as two
 * uppercase hex ASCII characters each, then a two-character checksum and a carriage return.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusGenericMessage : OptiBusRequestMessage
    {
        public OptiBusGenericMessage(int cmd, int addr) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));


            Message.Add(StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            // Sums indices 1-4 so the start flag is left out; e.g. address 1 and command 0x10 give
            // bytes 30 31 31 30, sum 0xC2, inverted 0x3D, sent as "3D".
            var checkSumBytes = GetChecksum(Message.ToArray(), 1, 4);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);


            UpdateMessageType();
        }
    }
}
