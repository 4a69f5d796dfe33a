/*
 * Validates a received reply frame as soon as it is built. The base class stores the bytes, then
 * the subclass's length check runs, then the checksum check, then a check that the first byte is
 * 0x25 or 0x2C. Any failure throws BadOptiBusMessageException, so subclasses only define
 * CheckLength and read fields afterward.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public abstract class OptiBusMessageReply : OptiBusMessage
    {
        protected OptiBusMessageReply(List<byte> message) : base(message)
        {
            // Length is checked first so that the checksum step, which indexes Count - 3 and Count
            // - 2, runs on a frame of the expected size.
            CheckLength();
            CheckChecksum();
            CheckMessageOrigin();
        }

        protected abstract void CheckLength();

        private void CheckMessageOrigin()
        {
            if (Message[0] != 0x25 && Message[0] != 0x2C)
            {
                throw new BadOptiBusMessageException("Bad message reply");
            }
        }

        private void CheckChecksum()
        {
            // The checksum sits just before the last byte, low byte first, and is recomputed from
            // index 1 with Count - 4. For example, a 10-byte reply covers bytes 1 to 6.
            byte lsb = Message[Message.Count - 3];
            byte msb = Message[Message.Count - 2];

            byte[] message = Message.ToArray();
            byte[] computedChecksum = GetChecksum(message, 1, Message.Count - 4);

            if (lsb != computedChecksum[0] || msb != computedChecksum[1])
            {
                throw new BadOptiBusMessageException("Bad checksum");
            }
        }
    }
}
