using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reads one parameter. Frame of 14 bytes: start flag, address, command, index1, index2,
    /// index3, checksum and end flag, each field two ASCII hex characters. E drives outside group 0
    /// name the parameter in index1; other drives put the group in index1 and the parameter in
    /// index2. Index3 picks the sub-value.
    /// </summary>
    public class OptiBus_Get_ParameterMessage : OptiBusRequestMessage
    {
        public OptiBus_Get_ParameterMessage(int cmd, int addr, int index1, int index2, int index3) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var index1Bytes = GetAsciiBytes(IntToAddressCommandString(index1));
            var index2Bytes = GetAsciiBytes(IntToAddressCommandString(index2));
            var index3Bytes = GetAsciiBytes(IntToAddressCommandString(index3));

            Message.Add(StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(index1Bytes[0]);
            Message.Add(index1Bytes[1]);
            Message.Add(index2Bytes[0]);
            Message.Add(index2Bytes[1]);
            Message.Add(index3Bytes[0]);
            Message.Add(index3Bytes[1]);

            // The checksum covers everything after the start flag.
            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
