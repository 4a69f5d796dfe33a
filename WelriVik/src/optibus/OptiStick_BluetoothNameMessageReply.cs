using System.Collections.Generic;
using System.Text;

namespace WelriVik.optibus
{
    /// <summary>
    /// The stick's name after a read or a write: start, address, command, the name length the
    /// stick holds (bytes 5-6), the name padded with spaces to that length with each character as
    /// two ASCII hex digits, checksum and CR. The frame is 10 bytes plus two a character.
    /// </summary>
    public class OptiStick_BluetoothNameMessageReply : OptiBusMessageReply
    {
        public OptiStick_BluetoothNameMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count < 10 || Message.Count != 10 + 2 * getNameLen)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getNameLen => AsciiBytesToInt(new[] { Message[5], Message[6] }, 16);

        /// <summary>
        /// The name with its padding; callers trim it.
        /// </summary>
        public string getName()
        {
            var name = new StringBuilder();
            for (int i = 0; i < getNameLen; i++)
            {
                name.Append((char)AsciiBytesToInt(new[] { Message[7 + 2 * i], Message[8 + 2 * i] }, 16));
            }
            return name.ToString();
        }
    }
}
