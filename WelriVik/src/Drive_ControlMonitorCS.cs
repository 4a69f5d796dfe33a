/*
 * Converts drive speed values between a signed 16-bit internal form and displayed units, and
 * caches two mode flags from raw drive values. A nonzero PolePairs selects RPM units; otherwise
 * the value is shown in tenths after a divide by 6. SpeedRangeScaling shifts left when reading and
 * right when writing, so set it first.
 */
namespace WelriVik
{
    public class Drive_ControlMonitorCS
    {
        public Drive_ControlMonitorCS()
        {

        }


        public monitorDefinition MonitorDefinition { get; set; }
        public bool IsRPM { get { return PolePairs != 0; } }
        public int SpeedRangeScaling { get; set; }

        public int PolePairs { get; set; }

        public bool isInKeyPadMode { get; private set; }
        public bool CheckIfInKeypadMode(int value)
        {
            return isInKeyPadMode = ((value == 1) || (value == 2));
        }

        public double ConvertInternalSpeedToActual(int InternalSpeed)
        {
            // The cast keeps the low 16 bits as signed, so 65535 becomes -1.
            InternalSpeed = (short)InternalSpeed;
            if (IsRPM)
            {
                return (((InternalSpeed << this.SpeedRangeScaling) / PolePairs));     //Changing Form Hz to RPM as this is the action
            }
            else
            {
                // For example, with 100 and scaling 2: 400/6 gives 66, shown as 6.6.
                InternalSpeed = (InternalSpeed << this.SpeedRangeScaling) / 6;
                return ((double)InternalSpeed / 10);
            }

        }

        public short ConvertActualSpeedToInternal(double ActualSpeed)
        {
            int InternalSpeed;
            if (IsRPM)
            {
                // The fraction is dropped before multiplying, so 6.6 and 6.9 give the same result.
                InternalSpeed = (((int)ActualSpeed * PolePairs) >> this.SpeedRangeScaling);
            }
            else
            {
                InternalSpeed = (((int)(ActualSpeed * 10.0) * 6) >> this.SpeedRangeScaling);
            }

            return (short)( InternalSpeed);
        }
        public int ChangeSpeedRefDirection(int InternalSpeed)
        {
            // Maps a signed value into the 0 to 65535 range: -1 becomes 65535.
            if (InternalSpeed > 65535)
            {
                return 65536 - InternalSpeed;
            }
            else if (InternalSpeed < 0)
            {
                return InternalSpeed + 65536;
            }
            else
            {
                return InternalSpeed;
            }
        }


        public bool isReversable { get; private set; }
        public bool CanGoInReverse(int Value)
        {
            // MonitorDefinition must be set before this call, since its flag is read.
            return isReversable = ((Value == 2) && MonitorDefinition.supportBiPolarSpeed);
        }

    }
}
