/*
 * Decodes the fixed 42-byte version reply, whose fields are ASCII hex text at set offsets, read
 * through AsciiBytesToInt with base 16 and through AsciiBytesToUInt64. Building a reply has a side
 * effect: when the shared App.CommsConnection is an OptistickSmart, its DeviceStatus is set to the
 * status field at once. The four flag properties all test bits of that same two-character status
 * field.
 */
namespace WelriVik.optibus
{
    class OptiStick_Version_reply : OptiBusMessageReply
    {
        /// <summary>
        /// Exact total length that CheckLength demands; any other count throws
        /// BadOptiBusMessageException.
        /// </summary>
        readonly int MESSAGE_SIZE = 42;

        public OptiStick_Version_reply(System.Collections.Generic.List<byte> message) : base(message)
        {
            // Other connection types are left untouched; Statuses is evaluated here from the bytes
            // at indices 35 and 36.
            if (App.CommsConnection is Communications.OptistickSmart)
            {
                ((Communications.OptistickSmart)App.CommsConnection).DeviceStatus = Statuses;
            }
        }

        public int getReservedIndexer()
        {
            return AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16); ;
        }
        public int OptistickSoftwareVersion
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[7], Message[8], Message[9], Message[10] }, 16); ;
            }
        }
        public int OptistickSoftwareRevision
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[11], Message[12], Message[13], Message[14] }, 16); ;
            }
        }
        public int RandomNumberValue
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[15], Message[16], Message[17], Message[18] }, 16); ;
            }
        }
        public System.UInt64 SerialNumber
        {
            get
            {
                // Sixteen characters, indices 19 through 34, passed whole to AsciiBytesToUInt64.
                byte[] ser = new byte[] { Message[19], Message[20], Message[21], Message[22], Message[23], Message[24], Message[25],Message[26],
                                    Message[27], Message[28], Message[29], Message[30],Message[31], Message[32], Message[33], Message[34]}; ;


                return AsciiBytesToUInt64(ser);
            }
        }

        /// <summary>
        /// Status flags from indices 35 and 36; for a value of 0xC1, IsLocked, IsInBootLoader and
        /// IsInEmbeddedMode are true and IsOnNetwork is false.
        /// </summary>
        int Statuses
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[35], Message[36] }, 16); ;
            }
        }
        public bool IsLocked
        {
            get
            {
                return (Statuses & 0x01) != 0;
            }
        }
        public bool IsOnNetwork
        {
            get
            {
                return (Statuses & 0x02) != 0;
            }
        }
        public bool IsInBootLoader
        {
            get
            {
                return (Statuses & 0x80) != 0;
            }
        }
        public bool IsInEmbeddedMode
        {
            get
            {
                return (Statuses & 0x40) != 0;
            }
        }
        public int getReservedData
        {
            get
            {
                return AsciiBytesToInt(new byte[] { Message[37], Message[38] }, 16); ;
            }
        }
        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

    }

}
