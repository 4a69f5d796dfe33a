/*
 * Builds a bulk-write request. The header is the same as a bulk-read request: start flag, then
 * ASCII address, command and index. The caller's data bytes follow unchanged, then a checksum over
 * a fixed range, then the end flag. Any exception while adding the checksum, end flag or message
 * type is rethrown as BadOptiBusMessageException, without the original exception.
 */
using System.Collections.Generic;
using WelriVik.Screens;

namespace WelriVik.optibus
{
    class OptiBusParameterBulkWriteMessage : OptiBusRequestMessage
    {
        public OptiBusParameterBulkWriteMessage(int cmd, int addr, int index, byte[] data) : base(cmd, addr)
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


            // The data is appended as given, with no length check, so its length sets the frame
            // size.
            foreach (byte value in data)
            {
                Message.Add(value);
            }

            try
            {
                // The range 1 to 38 matches six header characters plus 32 data bytes, which gives
                // a 42-byte frame.
                byte[] checkSum = GetChecksum(Message.ToArray(), 1, 38);
                Message.Add(checkSum[0]);
                Message.Add(checkSum[1]);
                Message.Add(EndFlag);
                UpdateMessageType();
            }
            catch
            {
                throw new BadOptiBusMessageException();
            }
        }
    }
}
