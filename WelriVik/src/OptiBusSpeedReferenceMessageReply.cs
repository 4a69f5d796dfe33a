/*
 * Reads the reply to a speed-reference request, which must be exactly 12 bytes. getSpeedRef is a
 * property that decodes the four characters at positions 5 to 8 with base 16.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
    class OptiBusSpeedReferenceMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 12;

        public OptiBusSpeedReferenceMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getSpeedRef
        {
            get
            {
                byte[] b = { Message[5], Message[6], Message[7], Message[8]};
                return OptiBusMessage.AsciiBytesToInt(b, 16);
            }
        }

    }
}
