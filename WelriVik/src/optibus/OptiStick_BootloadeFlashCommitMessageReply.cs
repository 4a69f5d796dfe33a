using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reply to the flash commit, 10 bytes; the status at bytes 5-6 is 0 when the image was
    /// accepted.
    /// </summary>
    public class OptiStick_BootloadeFlashCommitMessageReply : OptiBusMessageReply
    {
        private static readonly int SIZE = 10;

        public OptiStick_BootloadeFlashCommitMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != SIZE) throw new BadOptiBusMessageException();
        }

        public int getReturnedStatus()
        {
            return AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);
        }
    }
}
