/*
 * Combines an upper and lower byte into one drive code, picking the rule by the upper byte's high
 * nibble; any nibble other than 0x00, 0x10 or 0x20 returns -1.
 */
using System;

namespace WelriVik
{
    internal static class DriveCode
    {
        internal static int GetCorrectDriveCode(int upper, int lower)
        {
            if ((upper & 0xF0) == 0x20)
            {
                return Convert.ToInt16((upper << 8) + lower);
            }
            else if ((upper & 0xF0) == 0x00 &&
                     lower == 0x02)
            {
                // Lower 0x02 is widened to 0xF2, so upper 0x05 gives 0x05F2.
                return Convert.ToInt16((upper << 8) + (lower | 0xF0));
            }
            else if ((upper & 0xF0) == 0x00)
            {
                return upper;
            }
            else if ((upper & 0xF0) == 0x10)
            {
                return Convert.ToInt16((upper << 8) + lower);
            }
            else
            {
                return -1;
            }
        }
    }
}
