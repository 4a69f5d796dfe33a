/*
 * Decodes a 30-byte status reply into motor, power, temperature and I/O values. Every field except
 * one is parsed once in the constructor from fixed offsets 5-26 of the list passed in, two or four
 * hex ASCII characters each. Those values are held in private fields that the getters return,
 * while getDigitalInputStatus reads the stored frame again. Malformed characters read as 0.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusInformationMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 30;
        private double realTimePower;
        private double motorCurrent;
        private int motorSpeed;
        private int powerUnit;
        private int driveTemp;
        private int speedRangeScaling;
        private int motorPolePairs;
        /// <summary>
        /// Two hex characters from positions 25-26 that carry both input and relay bits.
        /// </summary>
        private int digitalInputStatusAndRelayOutputStatus;

        /// <summary>
        /// Indexes the list up to position 26, so it must hold at least 27 bytes.
        /// </summary>
        public OptiBusInformationMessageReply(List<byte> message) : base(message)
        {
            var motorSpeedArray = new[] {message[5], message[6], message[7], message[8]};
            motorSpeed = AsciiBytesToInt(motorSpeedArray);

            var speedRangeScalingArray = new[] {message[9], message[10]};
            speedRangeScaling = AsciiBytesToInt(speedRangeScalingArray);

            var motorPolePairsArray = new[] {message[11], message[12]};
            motorPolePairs = AsciiBytesToInt(motorPolePairsArray);

            var motorCurrentArray = new[] {message[13], message[14], message[15], message[16]};
            // Sent in tenths: "0096" is 150, read as 15.0.
            motorCurrent = AsciiBytesToInt(motorCurrentArray) / 10.0;

            var realTimePowerArray = new[] {message[17], message[18], message[19], message[20]};
            // Sent in hundredths: "04B0" is 1200, read as 12.0.
            realTimePower = AsciiBytesToInt(realTimePowerArray) / 100.0;

            var powerUnitArray = new[] {message[21], message[22]};
            powerUnit = AsciiBytesToInt(powerUnitArray);

            var driveTempArray = new[] {message[23], message[24]};
            driveTemp = AsciiBytesToInt(driveTempArray);

            var digitalAndRelayStatusArray = new[] {message[25], message[26]};
            digitalInputStatusAndRelayOutputStatus = AsciiBytesToInt(digitalAndRelayStatusArray);
        }

        public double getRealTimePower()
        {
            return realTimePower;
        }

        public int getMotorSpeed()
        {
            // Four hex characters give 0-65535; values above 20000 are taken as 16-bit two's
            // complement, so "FF9C" (65436) returns -100.
            return motorSpeed > 20000 ? motorSpeed - 65536 : motorSpeed;
        }

        public double getMotorCurrent()
        {
            return motorCurrent;
        }

        public int getDriveTemp()
        {
            return driveTemp;
        }

        public int getSpeedRangeScaling()
        {
            return speedRangeScaling;
        }

        public int getMotorPolePairs()
        {
            return motorPolePairs;
        }

        public int getPowerUnit()
        {
            return powerUnit;
        }

        public int getDigitalAndRelayStatus()
        {
            return digitalInputStatusAndRelayOutputStatus;
        }

        //NOTE: this function was valid up until drive firmware versions 2.8. Then the packets changed like this:
        //old  = [ 5F FF FF FF FF 00 1E 00 42 01 08 00 16 00 00 09 0C 00 00 2C 00 FF ]
        //new  = [ 5F FF FF FF FF 00 1E 00 42 01 08 00 18 00 00 09 0C 00 00 30 00 00 00 FF ]
        // the problem is that the output needs to be 4 bits of 0's (which this function doesnt do)
        public int getDigitalInputStatus()
        {
            // Reads only the first character of the two-character status field: for "A3",
            // getDigitalAndRelayStatus gives 163 and this gives 10.
            return AsciiBytesToInt(new[] {Message[25]});
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }
    }
}
