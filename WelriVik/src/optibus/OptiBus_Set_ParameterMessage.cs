using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Writes one parameter: the read frame with the new value between index3 and the checksum.
    /// The value is passed already as four ASCII hex characters (for example "1001") and is added
    /// as it is, so the frame is 18 bytes.
    /// </summary>
    public class OptiBus_Set_ParameterMessage : OptiBusRequestMessage
    {
        public OptiBus_Set_ParameterMessage(int cmd, int addr, int index1, int index2, int index3, byte[] data) : base(cmd, addr)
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

            foreach (byte b in data)
            {
                Message.Add(b);
            }

            // The checksum covers everything after the start flag, the value included.
            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
