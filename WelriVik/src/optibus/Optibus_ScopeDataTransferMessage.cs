using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Scope transfer: start flag, address, command and sub-command as two ASCII hex characters
    /// each, then the data as it is (the 30 characters of a scopeMessage, or blanks for the status
    /// read 0xFF), checksum and end flag.
    /// </summary>
    public class Optibus_ScopeDataTransferMessage : OptiBusRequestMessage
    {
        public Optibus_ScopeDataTransferMessage(int cmd, int addr, int subCmd, byte[] data) : base(cmd, addr)
        {
            Message = new List<byte>();
            var addressBytes = GetAsciiBytes(IntToAddressCommandString(addr));
            var cmdBytes = GetAsciiBytes(IntToAddressCommandString(cmd));
            var subCmdBytes = GetAsciiBytes(IntToAddressCommandString(subCmd));

            Message.Add(StartFlag);

            Message.Add(addressBytes[0]);
            Message.Add(addressBytes[1]);

            Message.Add(cmdBytes[0]);
            Message.Add(cmdBytes[1]);

            Message.Add(subCmdBytes[0]);
            Message.Add(subCmdBytes[1]);

            foreach (byte b in data)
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
