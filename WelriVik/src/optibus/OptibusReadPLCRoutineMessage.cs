/*
 * Builds a PLC routine read request: start flag, two address characters, two command characters,
 * two index characters, the caller's data bytes as given, a two-byte checksum and end flag. The
 * frame is therefore 10 bytes plus data.Length.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    class OptibusReadPLCRoutineMessage : OptiBusRequestMessage
    {
        public OptibusReadPLCRoutineMessage(int cmd, int addr, int index, byte[] data) : base(cmd, addr)
        {
            Message = new List<byte>();
            byte[] addrBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            byte[] cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            byte[] indexBytes = GetAsciiBytes(IntToAddressCommandString(index));

            Message.Add(OptiBusMessage.StartFlag);

            Message.Add(addrBytes[0]);
            Message.Add(addrBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(indexBytes[0]);
            Message.Add(indexBytes[1]);

            // Data bytes are appended unchanged, without the ASCII conversion applied to address,
            // command and index; a null data array throws here.
            foreach (byte b in data)
            {
                Message.Add(b);
            }

            // The checksum input leaves out the checksum and end flag, which are appended
            // afterwards.
            byte[] chk = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(chk[0]);
            Message.Add(chk[1]);

            Message.Add(OptiBusMessage.EndFlag);

            UpdateMessageType();
        }
    }
}
