/*
 * Accepts only ten-byte replies to the display-message request and exposes the code they carry.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    internal class OptibusDisplayMessageOnDriveReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 10;

        public OptibusDisplayMessageOnDriveReply(List<byte> message)
            : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        /// <summary>
        /// Reads positions 5-6 as hex, the slot where the request puts its message code; malformed
        /// text gives 0.
        /// </summary>
        public int getMessageCode()
        {
            return AsciiBytesToInt(new[] {Message[5],Message[6]},16);
        }
    }
}
