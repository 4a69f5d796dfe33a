using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Acknowledgement of one PLC program block written with command 0x2A, 10 bytes: it echoes the
    /// block index at bytes 5-6.
    /// </summary>
    internal class OptibusWritePLCRoutineMessageReply : OptiBusMessageReply
    {
        static readonly int MESSAGE_SIZE = 10;

        public OptibusWritePLCRoutineMessageReply(List<byte> message) : base(message) { }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }
    }
}
