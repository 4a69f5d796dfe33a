using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reads a block of group 0. Frame of 12 bytes: start flag, address, command, control, index,
    /// checksum and end flag, each field two ASCII hex characters.
    /// </summary>
    public class OptiBus_Get_GroupZeroBlock : OptiBusRequestMessage
    {
        public OptiBus_Get_GroupZeroBlock(int cmd, int addr, int control, int index) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var controlBytes = GetAsciiBytes(IntToAddressCommandString(control));
            var indexBytes = GetAsciiBytes(IntToAddressCommandString(index));

            Message.Add(StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(controlBytes[0]);
            Message.Add(controlBytes[1]);

            Message.Add(indexBytes[0]);
            Message.Add(indexBytes[1]);

            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
