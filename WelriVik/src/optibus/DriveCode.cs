using System;

namespace WelriVik.optibus
{
    internal static class DriveCode
    {
        /// <summary>
        /// manipulate the drive code and drive rating into one short
        /// </summary>
        ///If code is 0X00XX, then the upper byte is returned
        ///if code is 0x00XX and next byte == 0x02 then the rating is combined with 0xF0
        ///If code is 0x2XXX then same as 0x2XXX
        ///if code is 0x1XXX then same as 0x1XXX

        /// <returns>the combined drive code, or -1 if the code family is unknown</returns>
        internal static int GetCorrectDriveCode(int upper, int lower)
        {
            // Code families are told apart by the upper nibble of the upper byte. For example,
            // upper 0x21 with lower 0x05 gives 0x2105.
            if ((upper & 0xF0) == 0x20)
            {
                //if code is 0x2XXX then same as 0x2XXX
                return Convert.ToInt16((upper << 8) + lower);
            }
            // This family drops the lower byte unless it equals 2.
            if ((upper & 0xF0) == 0x00)
            {
                // For example, upper 0x00 with lower 0x02 gives 0x00F2, since 2 | 0xF0 = 0xF2.
                if (lower == 2)
                {
                    // NOTE: this is a manual fix as the F101/F501 return 0x0002 
                    return Convert.ToInt16((upper << 8) + (lower | 0xF0));
                }
                // return the upper byte instead (api has changed in sic2045a compared to sic2755)
                return upper;
            }
            if ((upper & 0xF0) == 0x10)
            {
                //if code is 0x1XXX then same as 0X1XXX
                return Convert.ToInt16((upper << 8) + lower);
            }
            // An upper nibble other than 0, 1 or 2 is reported as -1 so that callers can reject
            // the code.
            return -1;
        }
    }
}
