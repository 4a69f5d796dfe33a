/*
 * Builds a 10-byte request. It starts with CopystickStartFlag when the address is 0xFF and
 * StartFlag otherwise. Then come two ASCII characters each for address, command and index, a
 * two-byte checksum over those six characters, and EndFlag. Only the first two encoded characters
 * of each field are used.
 */
namespace WelriVik
{
    public class OptiBusParameterBulkReadMessage : OptiBusRequestMessage
    {
        public OptiBusParameterBulkReadMessage(int cmd, int addr, int index)
            : base(cmd, addr)
        {
            Message = new System.Collections.Generic.List<byte>();
            var addressByteArray = GetAsciiBytes(IntToAddressCommandString(addr));
            var commandByteArray = GetAsciiBytes(IntToAddressCommandString(cmd));
            
            var indexByteArray = GetAsciiBytes(IntToAddressCommandString(index));


            Message.Add(addr == 0xFF? CopystickStartFlag : StartFlag);
            Message.Add(addressByteArray[0]);
            Message.Add(addressByteArray[1]);
            Message.Add(commandByteArray[0]);
            Message.Add(commandByteArray[1]);
            Message.Add(indexByteArray[0]);
            Message.Add(indexByteArray[1]);

            // The checksum starts at byte 1, so it covers 6 bytes and excludes the start flag,
            // which matches the check done on replies.
            var checksumArray = GetChecksum(Message.ToArray(), 1, 6);
            Message.Add(checksumArray[0]);
            Message.Add(checksumArray[1]);
            Message.Add(EndFlag);

            UpdateMessageType();
        }
    }
}
