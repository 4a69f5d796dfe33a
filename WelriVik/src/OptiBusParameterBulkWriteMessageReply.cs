/*
 * Wraps the reply to a bulk parameter write, which must be exactly 10 bytes. getIndex decodes the
 * two characters at positions 5 and 6 with base 16 to give the parameter index in the reply.
 */
namespace WelriVik
{
    using System.Collections.Generic;
    using WelriVik.optibus;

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
            byte[] b = { Message[5], Message[6]};
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

    }
}
