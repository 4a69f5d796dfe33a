/*
 * Validates and reads 42-byte bulk read replies. Bytes 3–4 hold the command, bytes 5–6 the index,
 * and bytes 7–38 a 32-byte payload, followed by the checksum and the end byte. The payload can be
 * read as eight 4-character hex values or as sixteen 2-character PLC bytes, both starting at
 * offset 7.
 */
using System.Collections.Generic;

namespace WelriVik
{
    public class OptiBusParameterBulkReadMessageReply : OptiBusMessageReply
    {
        
        /// <summary>
        /// This is static, so it is already set when the base constructor calls CheckLength.
        /// </summary>
        private static readonly int MESSAGE_SIZE = 42;

        public OptiBusParameterBulkReadMessageReply(List<byte> message)
            : base(message)
        {

        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getCommand()
        {
            return optibus.OptiBusMessage.AsciiBytesToInt(new[] { Message[3], Message[4] }, 16);
        }

        public int getIndex()
        {
            return optibus.OptiBusMessage.AsciiBytesToInt(new[] { Message[5], Message[6] }, 16);
        }

        public byte[] getRawData()
        {
            var retVal = new byte[32];
            int j = 0;
            // Copies the payload bytes 7 to 38 as raw ASCII characters, without decoding them.
            for (var i = 7; i < 39; i++)
            {
                retVal[j] = Message[i];
                j++;
            }

            return retVal;
        }


        public List<int> GetAllParameterValues
        {
            get
            {
                var retVal = new List<int>();
                for (var i = 0; i < 8; i++)
                {
                    retVal.Add(getParameterValue(i));
                }

                return retVal;
            }
        }

        public int getParameterValue(int subIndex)
        {
            if (0 <= subIndex && subIndex <= 7)
            {
                // Each value spans four characters; for example, subIndex 3 reads bytes 19 to 22.
                var retVal = subIndex * 4;
                return optibus.OptiBusMessage.AsciiBytesToInt(
                    new[] {Message[retVal + 7], Message[retVal + 8], Message[retVal + 9], Message[retVal + 10],}, 16);
            }

            // A subIndex outside 0 to 7 returns 1010101 instead of throwing.
            return 1010101;
        }

        private byte getPlcValue(int subIndex)
        {
            if (0 <= subIndex && subIndex <= 15)
            {
                // Each PLC byte spans two characters; subIndex 15 reads bytes 37 and 38, the end
                // of the payload.
                var retVal = subIndex * 2;
                return (byte) optibus.OptiBusMessage.AsciiBytesToInt(new[] {Message[retVal + 7], Message[retVal + 8]},
                    16);
            }
            else
            {
                throw new System.IndexOutOfRangeException(
                    "Sub index was out of range  should be between 0 and 15 inclusive");
            }
        }

        public List<byte> getPlcValues()
        {
            var retVal = new List<byte>();
            // Reads all sixteen PLC bytes in order, covering the whole 32-character payload.
            for (var i = 0; i < 16; i++)
            {
                retVal.Add(getPlcValue(i));
            }

            return retVal;
        }
    }
}
