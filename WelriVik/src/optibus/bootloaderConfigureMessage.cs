/*
 * Builds and reads bootloader configuration frames. Unlike the address and command frames
 * elsewhere, the request is wrapped in the ASCII markers "<CFG" and "CFG>\r". It carries the size
 * as four raw binary bytes, followed by both signatures unchanged, so its length is 9 plus the two
 * signature lengths. The reply is a fixed 10-byte frame whose status sits at indices 5 and 6.
 */
using System.Text;

namespace WelriVik.optibus
{
    public class OptiStick_BootloaderConfigureMessage : OptiBusRequestMessage
    {
        public OptiStick_BootloaderConfigureMessage(int cmd, uint expectedSize, byte[] expectedSignature_Bin, byte[] expectedSignature_AES) : base(cmd, 0)
        {
            // Called before Message is replaced below, with the command passed in explicitly.
            this.UpdateMessageType(cmd);

            var encoding = Encoding.UTF8;
            byte[] bootLoadedStart = encoding.GetBytes("<CFG");
            byte[] bootLoadedEnd = encoding.GetBytes("CFG>\r");

            // <CFG (sizeA) (sizeB) (sizeC) (sizeD) [Binary Signature] [AES Signature] CFG> (CR)
            Message = new System.Collections.Generic.List<byte>();

            foreach (byte x in bootLoadedStart)
                Message.Add(x);

            // add the size:
            Message.Add((byte)((expectedSize & 0xFF000000) / (0x1000000)));
            Message.Add((byte)((expectedSize & 0x00FF0000) / (0x0010000)));
            Message.Add((byte)((expectedSize & 0x0000FF00) / (0x0000100)));
            Message.Add((byte)((expectedSize & 0x000000FF) / (0x0000001)));

            // add signature:
            foreach (byte x in expectedSignature_Bin)
                Message.Add(x);
            // The binary signature goes first and the AES signature second; their lengths are not
            // checked here.
            foreach (byte x in expectedSignature_AES)
                Message.Add(x);

            foreach (byte x in bootLoadedEnd)
                Message.Add(x);
        }
    }

    public class OptiStick_BootloaderConfigureMessageReply : OptiBusMessageReply
    {
        private static readonly int SIZE = 10;

        public OptiStick_BootloaderConfigureMessageReply(System.Collections.Generic.List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != SIZE) throw new BadOptiBusMessageException();
        }

        public int getReturnedStatus()
        {
            return AsciiBytesToInt(new byte[] {Message[5], Message[6]}, 16);
        }
    }
}
