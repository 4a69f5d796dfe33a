using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reply to a parameter read, 30 bytes: start, address, command, the three indexes echoed
    /// (bytes 5-10), value, upper limit and lower limit as four hex characters each (11-22),
    /// boundary (23-24) and display symbol (25-26) as two, checksum and CR. The values are the raw
    /// 16-bit words; the parameter decides whether they are signed.
    /// </summary>
    public class OptiBus_Get_ParameterMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 30;

        public OptiBus_Get_ParameterMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int Index1 => AsciiBytesToInt(new[] { Message[5], Message[6] }, 16);

        public int Index2 => AsciiBytesToInt(new[] { Message[7], Message[8] }, 16);

        public int Index3 => AsciiBytesToInt(new[] { Message[9], Message[10] }, 16);

        public int ParameterValue => AsciiBytesToInt(new[] { Message[11], Message[12], Message[13], Message[14] }, 16);

        public int UpperLimit => AsciiBytesToInt(new[] { Message[15], Message[16], Message[17], Message[18] }, 16);

        public int LowerLimit => AsciiBytesToInt(new[] { Message[19], Message[20], Message[21], Message[22] }, 16);

        public int getBoundary => AsciiBytesToInt(new[] { Message[23], Message[24] }, 16);

        public int getDisplaySymbol => AsciiBytesToInt(new[] { Message[25], Message[26] }, 16);
    }
}
