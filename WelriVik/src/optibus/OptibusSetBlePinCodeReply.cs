using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Acknowledgement of a new PIN, 10 bytes: it echoes the PIN length, not the PIN.
    /// </summary>
    public class OptibusSetBlePinCodeReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 10;

        public OptibusSetBlePinCodeReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }
    }
}
