using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Status and control register reply of a P drive (command 0x21): the 38-byte layout of the E drive's reply, read
    /// the same way.
    /// </summary>
    class OptibusStatusRequest_P_DriveMessageReply : OptibusStatusRequest_E_DriveMessageReply
    {
        static readonly int MESSAGE_SIZE = 38;

        public OptibusStatusRequest_P_DriveMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }
    }
}
