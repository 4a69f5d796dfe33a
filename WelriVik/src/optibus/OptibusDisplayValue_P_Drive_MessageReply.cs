/*
 * Reads drive values from a 40-byte reply at fixed hex ASCII offsets each time a method is called;
 * nothing is cached.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    class OptibusDisplayValue_P_Drive_MessageReply : OptiBusMessageReply
    {
        public OptibusDisplayValue_P_Drive_MessageReply(List<byte> msg) : base(msg)
        {

        }

        protected override void CheckLength()
        {
            if (Message.Count != 40)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public double motorCurrent()
        {
            // Tenths: "0096" (150) returns 15.0.
            return AsciiBytesToInt(new[] { Message[5], Message[6], Message[7], Message[8] }, 16) / 10.0;
        }

        public int motorSpeed()
        {
            // Returned as 0-65535 with no sign folding, so "FF9C" reads as 65436.
            return AsciiBytesToInt(new[] { Message[9], Message[10], Message[11], Message[12] }, 16); 
        }

        public int SpeedRangeScaling()
        {
            return AsciiBytesToInt(new[] { Message[13], Message[14] }, 16);
        }

        public int MotorPolePairs()
        {
            return AsciiBytesToInt(new[] { Message[15], Message[16] }, 16);
        }

        public double motorPower()
        {
            // Hundredths: "04B0" (1200) returns 12.0.
            return AsciiBytesToInt(new[] { Message[17], Message[18], Message[19], Message[20] }, 16) / 100.0;
        }

        public int DCBusVoltage()
        {
            // Four hex characters returned as the raw integer, with no scaling.
            return AsciiBytesToInt(new[] { Message[21], Message[22], Message[23], Message[24] }, 16); 
        }

        public int DriveTemperature()
        {
            return AsciiBytesToInt(new[] { Message[25], Message[26] }, 16);
        }


    }
}
