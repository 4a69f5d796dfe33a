using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reads (action 0) or writes (action 1) the stick's Bluetooth name: start flag, address,
    /// command, action, then the name padded with spaces to 20 characters, each character sent as
    /// two ASCII hex digits (40), checksum and end flag: 50 bytes. Characters past the 20th are
    /// not sent.
    /// </summary>
    public class OptiStick_BluetoothNameMessage : OptiBusRequestMessage
    {
        private const int NameLength = 20;

        public OptiStick_BluetoothNameMessage(int cmd, int addr, int action, string name) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var actionBytes = GetAsciiBytes(IntToAddressCommandString(action));

            Message.Add(addr == 0xFF ? CopystickStartFlag : StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(actionBytes[0]);
            Message.Add(actionBytes[1]);

            string padded = (name ?? "").PadRight(NameLength);
            for (int i = 0; i < NameLength; i++)
            {
                // Each character is cut to its low byte, as for the default name command.
                var charBytes = GetAsciiBytes(IntToAddressCommandString((byte)padded[i]));
                Message.Add(charBytes[0]);
                Message.Add(charBytes[1]);
            }

            var checkSumBytes = GetChecksum(Message.ToArray(), 1, Message.Count - 1);
            Message.Add(checkSumBytes[0]);
            Message.Add(checkSumBytes[1]);

            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
