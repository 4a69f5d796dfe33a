/*
 * Builds a request frame that carries one message code. The start flag is followed by address,
 * command and code, each written as two ASCII characters. A two-byte checksum over those six
 * characters and the end flag close the frame. UpdateMessageType runs only after the frame is
 * complete.
 */
using WelriVik.optibus;
using System.Collections.Generic;

namespace WelriVik
{
    internal class OptibusDisplayMessageOnDrive : OptiBusRequestMessage
    {
        public OptibusDisplayMessageOnDrive(int cmd, int addr, int messageCode) : base(cmd, addr)
        {
            Message = new List<byte>();

            var addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var messageCodeBytes = GetAsciiBytes(IntToAddressCommandString(messageCode));

            Message.Add(OptiBusMessage.StartFlag);
            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(messageCodeBytes[0]);
            Message.Add(messageCodeBytes[1]);

            // checksum starts from index 1 because index 0 is the start flag
            byte[] checksum = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checksum[0]);
            Message.Add(checksum[1]);

            Message.Add(OptiBusMessage.EndFlag);

            UpdateMessageType();
        }
    }
}
