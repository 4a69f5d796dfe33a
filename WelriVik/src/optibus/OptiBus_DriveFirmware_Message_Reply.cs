using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// The drive accepts a firmware line by sending it back: the frame starts with ':' or 'S'
    /// and ends in CR. It has no '%' or ',' start and no Optibus checksum, so it is not an
    /// OptiBusMessageReply. A frame too short to hold the type field is refused.
    /// </summary>
    public class OptiBus_DriveFirmware_Message_Reply : OptiBusMessage
    {
        private static readonly int MIN_SIZE = 6;

        public OptiBus_DriveFirmware_Message_Reply(List<byte> message) : base(0, 0)
        {
            if (message.Count < MIN_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
            Message = message;
            UpdateMessageType();
        }
    }
}
