using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Sets the Bluetooth pairing PIN: start flag, address, command, the PIN length as two ASCII
    /// hex characters, the PIN as that many decimal digits (123456 is sent as "123456", 42 with
    /// length 6 as "000042"), checksum and end flag. Address 0xFF is the stick, which uses its own
    /// start flag.
    /// </summary>
    public class OptibusSetBlePinCode : OptiBusRequestMessage
    {
        public OptibusSetBlePinCode(int cmd, int addr, int length, int pinCode) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var lengthBytes = GetAsciiBytes(IntToAddressCommandString(length));
            var pinBytes = GetAsciiBytes(pinCode.ToString("D" + length));

            Message.Add(addr == 0xFF ? CopystickStartFlag : StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(lengthBytes[0]);
            Message.Add(lengthBytes[1]);

            foreach (byte b in pinBytes)
            {
                Message.Add(b);
            }

            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
