/*
 * Builds a ten-byte request asking the drive to show a message: the '*' start flag, then address,
 * command and message code as two-character hex ASCII pairs, then a checksum and a carriage
 * return. Its reply class expects the same ten-byte length.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    internal class OptibusDisplayMessageOnDrive : OptiBusRequestMessage
    {
        /// <summary>
        ///     This constructor is only called internally from a factory class (Message factory)
        /// </summary>
        public OptibusDisplayMessageOnDrive(int cmd, int addr, int messageCode) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var messageCodeBytes = GetAsciiBytes(IntToAddressCommandString(messageCode));


            Message.Add(StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(messageCodeBytes[0]);
            Message.Add(messageCodeBytes[1]);

            // Count - 1 is 6 here, so the checksum covers address, command and message code but
            // not the start flag.
            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
