using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Acknowledgement of a parameter write, 18 bytes: it echoes the three indexes and the four
    /// value characters of the request. Callers read the parameter again for its new state.
    /// </summary>
    public class OptiBus_Set_ParameterMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 18;

        public OptiBus_Set_ParameterMessageReply(List<byte> message) : base(message)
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
