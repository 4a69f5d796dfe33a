/*
 * Builds a fourteen-byte handshake request. It starts with the '$' flag, which per the base class
 * asks for the address in the reply, then has address, command, device number and two random
 * numbers as two-character hex ASCII pairs, a checksum and a carriage return. Each value fits its
 * two characters only within 0-255; larger or negative values format longer, and only their first
 * two characters are used.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusIdHandshakeMessage : OptiBusRequestMessage
    {
        public OptiBusIdHandshakeMessage(int cmd, int addr, int deviceNum, int randNum1, int randNum2) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var deviceNumBytes = GetAsciiBytes(IntToAddressCommandString(deviceNum));
            var randNum1Bytes = GetAsciiBytes(IntToAddressCommandString(randNum1));
            var randNum2Bytes = GetAsciiBytes(IntToAddressCommandString(randNum2));

            Message.Add(StartFlagShowAdr);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(deviceNumBytes[0]);
            Message.Add(deviceNumBytes[1]);

            Message.Add(randNum1Bytes[0]);
            Message.Add(randNum1Bytes[1]);

            Message.Add(randNum2Bytes[0]);
            Message.Add(randNum2Bytes[1]);

            // Count - 1 is 10 here, so the checksum covers every byte after the start flag.
            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);


            UpdateMessageType();
        }
    }
}
