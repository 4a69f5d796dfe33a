/*
 * Builds a fixed 10-byte bootloader control request and checks the length of its reply, which must
 * also be exactly 10 bytes.
 */
namespace WelriVik.optibus
{
    public class OptiStick_BootloaderControl : OptiBusRequestMessage
    {
        public OptiStick_BootloaderControl(int cmd, int addr, int Action) : base(cmd, addr)
        {
            Message = new System.Collections.Generic.List<byte>();
            // Address, command and action each contribute the first two bytes of their converted
            // strings, in that order after the start flag.
            var addressBytes = this.GetAsciiBytes(this.IntToAddressCommandString(addr));
            var cmdBytes = this.GetAsciiBytes(this.IntToAddressCommandString(cmd));
            var actionBytes = this.GetAsciiBytes(this.IntToAddressCommandString(Action));

            Message.Add(CopystickStartFlag); // 1
            Message.Add(addressBytes[0]); //2
            Message.Add(addressBytes[1]); //3
            Message.Add(cmdBytes[0]); //4
            Message.Add(cmdBytes[1]); //5
            Message.Add(actionBytes[0]); //6
            Message.Add(actionBytes[1]); //7

            // Index 1 and Count - 1 leave the start flag out of the checksum, which is computed
            // before the checksum and end flag are appended.
            var checksum = GetChecksum(Message.ToArray(), 1, Message.Count - 1); //8,9

            Message.Add(checksum[0]);
            Message.Add(checksum[1]);
            Message.Add(EndFlag); // 10

            // Runs only once the frame is complete.
            this.UpdateMessageType();
        }
    }

    public class OptiStick_BootloaderControlReply : OptiBusMessageReply
    {
        private static readonly int SIZE = 10;



        public OptiStick_BootloaderControlReply(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != SIZE) throw new BadOptiBusMessageException();
        }
    }
}
