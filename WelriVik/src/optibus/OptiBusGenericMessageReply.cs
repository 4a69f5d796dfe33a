/*
 * Accepts a reply only when it is exactly eight bytes, the same length as the frame
 * OptiBusGenericMessage builds; any other count throws BadOptiBusMessageException.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusGenericMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 8;

        public OptiBusGenericMessageReply(List<byte> message) : base(message)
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
