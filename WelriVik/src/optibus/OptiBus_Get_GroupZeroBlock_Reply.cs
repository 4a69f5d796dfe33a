using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reply to a group 0 block read, 44 bytes: start, address, command, the control and index
    /// echoed, eight values of four ASCII hex characters (32), checksum and CR.
    /// </summary>
    public class OptiBus_Get_GroupZeroBlock_Reply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 44;

        public OptiBus_Get_GroupZeroBlock_Reply(List<byte> message) : base(message)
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
