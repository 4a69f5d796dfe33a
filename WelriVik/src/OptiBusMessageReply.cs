/*
 * Base class for every parsed reply. Constructing one runs the subclass length check, then the
 * checksum check, then the start-byte check. Any failure throws BadOptiBusMessageException, so no
 * reply object is created from a bad frame.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVik.optibus;

namespace WelriVik
{
    public abstract class OptiBusMessageReply : optibus.OptiBusMessage
    {
        // Basic checks for the start flag, valid checksum and length
        protected OptiBusMessageReply(List<byte> message)
            : base(message)
        {
            // CheckLength is abstract and runs before the subclass constructor body, so it may
            // rely only on static data. Length is checked first so that the checksum indexing
            // below always gets a frame the subclass has accepted.
            CheckLength();
            CheckChecksum();
            CheckMessageOrigin();
        }

        protected abstract void CheckLength();

        private void CheckMessageOrigin()
        {
            // Replies must start with 0x25 or 0x2C.
            if (Message[0] != 0x25 && Message[0] != 0x2C)
            {
                throw new BadOptiBusMessageException("Bad message reply");
            }
        }

        private void CheckChecksum()
        {
            // The two checksum bytes sit just before the end byte. For a 42-byte frame they are
            // bytes 39 and 40, computed over the 38 bytes 1 to 38.
            var messageChecksum1 = Message[Message.Count - 3];
            var messageChecksum2 = Message[Message.Count - 2];

            var bytesInMessage = Message.ToArray();
            var checksum = GetChecksum(bytesInMessage, 1, Message.Count - 4);
            if (!(messageChecksum1 == checksum[0] && messageChecksum2 == checksum[1]))
            {
                throw new BadOptiBusMessageException("Bad checksum");
            }
        }
    }
}
