/*
 * Serializes oscilloscope requests to fixed-width ASCII hex and decodes the scope status byte.
 * getMsgObject picks a request type from the subcommand number. Each concrete type keeps its
 * fields in an int array, and getBytes walks that array in index order, calling int_to_Bytes to
 * render each slot as a field of two or four characters. Scope_Status_Reply only unpacks bit flags
 * from an int it is given.
 */
using System;
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public abstract class scopeMessage
    {
        abstract public byte[] getBytes();

        /// <summary>
        /// Renders val as uppercase hexadecimal exactly LengthOfByteArray characters long: shorter
        /// text is left-padded with '0', and longer text keeps only its last, low-order characters.
        /// With length 2, 0x1A3 becomes "1A3" and yields 'A','3'; with length 4 it becomes "01A3".
        /// ToString("X") formats a negative value as eight two's-complement digits, so -1 with
        /// length 2 gives "FF".
        /// </summary>
        protected byte[] int_to_Bytes(int val, int LengthOfByteArray)
        {
            string temp = val.ToString("X");
            while (temp.Length < LengthOfByteArray)
            {
                temp = "0" + temp;
            }
            var retVal = new byte[LengthOfByteArray];
            for (int i=0;i<LengthOfByteArray;i++)
            {
                // The index starts LengthOfByteArray characters from the end of temp, which is
                // what drops any excess high digits.
                retVal[i] = (byte)char.ToUpper(temp[temp.Length-(LengthOfByteArray-i)]);
            }
            return retVal;
        }
    }

    class ScopeObjects
    {
        public ScopeObjects(int subCommand)
        {
        }

        /// <summary>
        /// Subcommand 0 gives a control-and-status request, 1 through 4 a channel reading, 255 a
        /// settings request, and any other value null, so callers must check the result.
        /// </summary>
        public static object getMsgObject(int subcommand)
        {
            if (subcommand == 0)
            {
                return new Scope_controlAndStatus();
            }
            else
            if (subcommand > 0 && subcommand < 5)
            {
                return new Scope_ChannelReading();
            }
            else
            if (subcommand == 255)
            {
                return new Scope_GetSettings();
            }
            return null;
        }
    }


    public class Scope_controlAndStatus : scopeMessage
    {
        /// <summary>
        /// Twelve slots, one per property in declaration order; the slot index fixes each field's
        /// position on the wire in getBytes.
        /// </summary>
        readonly int[] ScopeData;
        public Scope_controlAndStatus()
        {
            ScopeData = new int[12];
        }
        public int scopeCmd
        {
            get
            {
                return ScopeData[0];
            }
            set
            {
                ScopeData[0] = value;
            }
        }

        public int triggermode
        {
            get
            {
                return ScopeData[1];
            }
            set
            {
                ScopeData[1] = value;
            }
        }
        public int triggerslope
        {
            get
            {
                return ScopeData[2];
            }
            set
            {
                ScopeData[2] = value;
            }
        }
        public int triggerlevel
        {
            get
            {
                return ScopeData[3];
            }
            set
            {
                ScopeData[3] = value;
            }
        }
        public int TripType
        {
            get
            {
                return ScopeData[4];
            }
            set
            {
                ScopeData[4] = value;
            }
        }
        public int digitalInput
        {
            get
            {
                return ScopeData[5];
            }
            set
            {
                ScopeData[5] = value;
            }
        }
        public int sampleTime
        {
            get
            {
                return ScopeData[6];
            }
            set
            {
                ScopeData[6] = value;
            }
        }
        public int preTrigger
        {
            get
            {
                return ScopeData[7];
            }
            set
            {
                ScopeData[7] = value;
            }
        }
        public int channel_1
        {
            get
            {
                return ScopeData[8];
            }
            set
            {
                ScopeData[8] = value;
            }
        }
        public int channel_2
        {
            get
            {
                return ScopeData[9];
            }
            set
            {
                ScopeData[9] = value;
            }
        }
        public int channel_3
        {
            get
            {
                return ScopeData[10];
            }
            set
            {
                ScopeData[10] = value;
            }
        }
        public int channel_4
        {
            get
            {
                return ScopeData[11];
            }
            set
            {
                ScopeData[11] = value;
            }
        }
        public override byte[] getBytes()
        {
            List<byte> retVal = new List<byte>();
            // Slots 3, 6 and 7 (triggerlevel, sampleTime, preTrigger) take four characters and the
            // other nine take two, so the result is always 30 bytes.
            for (int i = 0; i < 12; i++)
            {
                int sizeOfByteArray = 2;
                switch (i)
                {
                    case 3:
                    case 6:
                    case 7:
                        sizeOfByteArray = 4;
                        break;
                    default:
                        break;
                }
                var temp_field = int_to_Bytes(ScopeData[i], sizeOfByteArray);
                for (int j=0;j<sizeOfByteArray;j++)
                {
                    retVal.Add(temp_field[j]);
                }
            }
            return retVal.ToArray();
        }
    }
    public class Scope_ChannelReading : scopeMessage
    {
        /// <summary>
        /// Only slot 0 has a property; slot 1 stays zero and is sent as "00", so getBytes always
        /// yields four bytes.
        /// </summary>
        readonly int[] ScopeData;
        public Scope_ChannelReading()
        {
            ScopeData = new int[2];
        }
        public int dataIndex
        {
            get
            {
                return ScopeData[0];
            }
            set
            {
                ScopeData[0] = value;
            }
        }
        public override byte[] getBytes()
        {
            List<byte> retVal = new List<byte>();
            for (int i = 0; i < 2; i++)
            {
                int sizeOfByteArray = 2;
                var temp_field = int_to_Bytes(ScopeData[i], sizeOfByteArray);
                for (int j = 0; j < sizeOfByteArray; j++)
                {
                    retVal.Add(temp_field[j]);
                }
            }
            return retVal.ToArray();
        }
    }
    public class Scope_GetSettings : scopeMessage
    {
        override public byte[] getBytes()
        {
            // A settings object from getMsgObject cannot be serialized; calling this always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

    public class Scope_Status_Reply
    {
        /// <summary>
        /// Each property mirrors one bit, and bit 0x10 is not read. For 0x88, Data_valid and
        /// Trigger_data_ready are true and the rest are false.
        /// </summary>
        public Scope_Status_Reply(int scopeStatus)
        {
            Data_valid = (scopeStatus & 0x80) != 0;
            Pre_trigger_ready = (scopeStatus & 0x40) != 0;
            Pre_trigger_Buffer_Fill = (scopeStatus & 0x20) != 0;
            Trigger_data_ready = (scopeStatus & 0x08) != 0;
            Event_Detected = (scopeStatus & 0x04) != 0;
            Trigger_start = (scopeStatus & 0x02) != 0;
            Trigger_request = (scopeStatus & 0x01) != 0;
        }

        public bool Data_valid { get; set; }
        public bool Pre_trigger_ready { get; set; }
        public bool Pre_trigger_Buffer_Fill { get; set; }
        public bool Trigger_data_ready { get; set; }
        public bool Event_Detected { get; set; }
        public bool Trigger_start { get; set; }
        public bool Trigger_request { get; set; }
    }
}
