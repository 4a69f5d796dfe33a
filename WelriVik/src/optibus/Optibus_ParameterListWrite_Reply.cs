using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Acknowledgement of a list write, 14 bytes: it echoes the three indexes of the request.
    /// </summary>
    public class Optibus_ParameterListWrite_Reply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 14;

        public Optibus_ParameterListWrite_Reply(List<byte> message) : base(message)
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
