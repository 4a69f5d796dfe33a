/*
 * Builds a 10-byte bulk-read request frame. The frame is a start flag (the copystick flag when the
 * address is 0xFF), two ASCII characters each for address, command and index, a two-byte checksum
 * over those six characters, and the end flag. UpdateMessageType runs last, after the frame is
 * complete.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusParameterBulkReadMessage : OptiBusRequestMessage
    {
        public OptiBusParameterBulkReadMessage(int cmd, int addr, int index) : base(cmd, addr)
        {
            Message = new List<byte>();
            byte[] bytesAddr = GetAsciiBytes(IntToAddressCommandString(addr));
            byte[] bytesCmd = GetAsciiBytes(IntToAddressCommandString(cmd));
            byte[] bytesIndex = GetAsciiBytes(IntToAddressCommandString(index));

            Message.Add(addr == 0xFF ? CopystickStartFlag : StartFlag);
            Message.Add(bytesAddr[0]);
            Message.Add(bytesAddr[1]);
            Message.Add(bytesCmd[0]);
            Message.Add(bytesCmd[1]);
            Message.Add(bytesIndex[0]);
            Message.Add(bytesIndex[1]);

            // The checksum covers positions 1 to 6 and skips the start flag.
            byte[] checkSum = GetChecksum(Message.ToArray(), 1, 6);

            Message.Add(checkSum[0]);
            Message.Add(checkSum[1]);
            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
