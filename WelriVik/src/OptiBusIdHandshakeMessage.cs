/*
 * Builds the ID handshake request frame. Address, command, device number and two random numbers
 * are each written as two ASCII characters after a start flag. A two-byte checksum over those
 * characters and the end flag close the frame. UpdateMessageType runs last, on the finished frame.
 */
using WelriVik.optibus;
using System.Collections.Generic;

namespace WelriVik
{
    public class OptiBusIdHandshakeMessage : OptiBusRequestMessage
    {
        public OptiBusIdHandshakeMessage(int cmd, int addr, int deviceNum, int randNum1, int randNum2) : base(cmd, addr)
        {
            Message = new List<byte>();
                
            var addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var deviceNumBytes = GetAsciiBytes(IntToAddressCommandString(deviceNum));
            var randNum1Bytes = GetAsciiBytes(IntToAddressCommandString(randNum1));
            var randNum2Bytes = GetAsciiBytes(IntToAddressCommandString(randNum2));

            // This frame opens with StartFlagShowAdr rather than the plain StartFlag used by the
            // generic request.
            Message.Add(OptiBusMessage.StartFlagShowAdr);

            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(deviceNumBytes[0]);
            Message.Add(deviceNumBytes[1]);

            Message.Add(randNum1Bytes[0]);
            Message.Add(randNum1Bytes[1]);

            Message.Add(randNum2Bytes[0]);
            Message.Add(randNum2Bytes[1]);

            // checksum starts from index 1 because index 0 is the start flag
            byte[] checksum = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checksum[0]);
            Message.Add(checksum[1]);

            Message.Add(optibus.OptiBusMessage.EndFlag);

            UpdateMessageType();
        }
    }
}
