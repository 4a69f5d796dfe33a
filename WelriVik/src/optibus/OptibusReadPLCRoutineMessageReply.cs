/*
 * Parses a 42-byte PLC routine read reply: the index is at offsets 5–6, followed by 32 data bytes
 * at offsets 7–38 that hold sixteen two-character values. getPlcValues calls getPlcValue for
 * sub-indexes 0–15 in order.
 */
using System;
using System.Collections.Generic;

namespace WelriVik.optibus
{
    internal class OptibusReadPLCRoutineMessageReply : OptiBusMessageReply
    {
        static readonly int MESSAGE_SIZE = 42;

        public OptibusReadPLCRoutineMessageReply(List<byte> message) : base(message) { }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        public int getIndex()
        {
            return AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);
        }

        public byte[] getData()
        {
            // Copies offsets 7–38 unchanged, without decoding them.
            byte[] a = new byte[32];
            for (int i = 7; i < 39; i++)
            {
                a[i - 7] = Message[i];
            }
            return a;
        }

        public byte getPlcValue(int subIndex)
        {
            if (0 <= subIndex && subIndex <= 15)
            {
                // Each value takes two bytes, so sub-index 3 reads offsets 13 and 14. The decoded
                // value is cast to byte, which keeps only its low eight bits.
                int index = subIndex * 2;
                return (byte)AsciiBytesToInt(new byte[] { Message[index + 7], Message[index + 8] }, 16);
            }
            else
            {
                throw new IndexOutOfRangeException("Sub index was out of range " +
                    " should be between 0 and 15 inclusive");
            }
        }

        public List<byte> getPlcValues()
        {
            List<byte> retVal = new List<byte>();
            for (int i = 0; i < 16; i++)
            {
                retVal.Add(getPlcValue(i));
            }
            return retVal;
        }
    }
}
