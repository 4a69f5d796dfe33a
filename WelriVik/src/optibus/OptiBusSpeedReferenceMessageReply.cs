/*
 * Parses the 12-byte reply to a speed reference request and decodes the speed from offsets 5–8,
 * the same positions where the request places its four speed characters.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    class OptiBusSpeedReferenceMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 12;

        public OptiBusSpeedReferenceMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        public int getSpeedRef => AsciiBytesToInt(new byte[] { Message[5], Message[6], Message[7], Message[8] }, 16);

    }
}
