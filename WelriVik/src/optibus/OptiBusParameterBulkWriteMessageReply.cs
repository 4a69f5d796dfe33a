/*
 * Validates a 10-byte bulk-write acknowledgement, laid out like a bulk-read request, and returns
 * the index it echoes.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    class OptiBusParameterBulkWriteMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 10;

        public OptiBusParameterBulkWriteMessageReply(List<byte> msg) : base(msg)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getIndex()
        {
            // The index is at positions 5 and 6, parsed as hex.
            return AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);
        }
    }
}
