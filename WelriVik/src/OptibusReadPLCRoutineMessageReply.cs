/*
 * Reads a 42-byte PLC routine reply whose index sits at positions 5 and 6 and whose 32 data
 * characters run from position 7 to 38, leaving three bytes after them. getData returns those 32
 * raw characters. getPlcValue decodes one two-character pair per sub-index, and getPlcValues
 * collects all 16.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
    class OptibusReadPLCRoutineMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 42;

        public OptibusReadPLCRoutineMessageReply(List<byte> message) : base(message)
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
            byte[] b = { Message[5], Message[6] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public byte[] getData()
        {
            byte[] data = new byte[32];
            for (int i = 07; i < 39; i++)
            {
                data[i - 7] = Message[i];
            }           
            return data;
        }

        public byte getPlcValue(int subIndex)
        {
            if (subIndex >= 0 && subIndex <= 15)
            {
                int index = subIndex * 2;
                // Sub-index n reads positions 7 + 2n and 8 + 2n. For example, 3 reads positions 13
                // and 14, and 15 reads 37 and 38, the last data pair.
                byte[] b = new[] { Message[index + 7], Message[index + 8] };

                return (byte)OptiBusMessage.AsciiBytesToInt(b, 16);
            }
            else
            {
                throw new IndexOutOfRangeException("Sub index was out of range  should be between 0 and 15 inclusive");
            }

        }

        public List<byte> getPlcValues()
        {
            List<byte> data = new List<byte>();
            for (int i = 0; i < 16; i++)
            {
                data.Add(getPlcValue(i));
            }
            return data;
        }
    }
}
