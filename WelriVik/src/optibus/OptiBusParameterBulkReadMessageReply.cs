/*
 * Parses a 42-byte bulk-read reply. It has a flag byte, two ASCII hex characters each for address,
 * command and index at positions 1 to 6, and a 32-character payload at 7 to 38, followed by the
 * checksum and end flag. The payload can be read as eight 4-character parameter values or as
 * sixteen 2-character PLC bytes.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusParameterBulkReadMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 42;

        public OptiBusParameterBulkReadMessageReply(List<byte> message) : base(message)
        { }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int GetCommand()
        {
            // The command is at positions 3 and 4, parsed as hex; the address occupies 1 and 2.
            return AsciiBytesToInt(new byte[] { Message[3], Message[4] }, 16);
        }

        public int GetIndex()
        {
            return AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);
        }

        public byte[] GetRawData()
        {
            // Copies positions 7 to 38 as they are, still as ASCII characters and not decoded
            // values.
            byte[] rawData = new byte[32];
            var index = 0;

            for (int i = 7; i < 7 + 32;i++)
            {
                rawData[index] = Message[i];
                index++;
            }

            return rawData;
        }
        
        public List<int> GetAllParameterValues
        {
            get
            {
                List<int> parameterValues = new List<int>();
                for (int i = 0; i <= 7; i++)
                {
                    parameterValues.Add(GetParameterValue(i));
                }
                return parameterValues;
            }
        }

        public int GetParameterValue(int subIndex)
        {
            if (0 <= subIndex && subIndex <= 7)
            {
                // For example, subIndex 2 reads positions 15 to 18 as one hex number.
                int start = subIndex * 4;
                return AsciiBytesToInt(new[] { Message[start + 7], Message[start + 8], Message[start + 9], Message[start + 10] }, 16);
            }
            // Outside 0 to 7 this returns the fixed value 1010101 instead of throwing.
            return 1010101;
        }

        private byte GetPlcValue(int subIndex)
        {
            if (0 <= subIndex && subIndex <= 15)
            {
                // For example, subIndex 15 reads positions 37 and 38, the last payload pair.
                int start = subIndex * 2;
                return (byte)AsciiBytesToInt(new byte[] { Message[start + 7], Message[start + 8] }, 16);
            }
            throw new System.IndexOutOfRangeException("Sub index was out of range  should be between 0 and 15 inclusive");
        }

        public List<byte> GetPlcValues()
        {
            List<byte> plcValues = new List<byte>();
            for (int i = 0; i <= 15; i++)
            {
                plcValues.Add(GetPlcValue(i));
            }
            return plcValues;
        }
    }
}
