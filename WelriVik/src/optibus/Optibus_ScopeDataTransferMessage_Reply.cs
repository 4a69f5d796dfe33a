using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reply to a scope transfer, 40 bytes: start, address, command, sub-command echoed (bytes
    /// 5-6), 30 data characters in the scopeMessage layout (7-36), checksum and CR. In the reply to
    /// the status read (sub-command 0xFF) the first data field, bytes 7-8, is the scope status.
    /// </summary>
    public class Optibus_ScopeDataTransferMessage_Reply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 40;

        public Optibus_ScopeDataTransferMessage_Reply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public Scope_Status_Reply getScopeStatus_0xFF()
        {
            return new Scope_Status_Reply(AsciiBytesToInt(new[] { Message[7], Message[8] }, 16));
        }
    }
}
