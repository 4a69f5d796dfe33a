/*
 * Holds three settable flags for a drive's PLC program: code present, unlocked and supported.
 */
using System;

namespace WelriVik
{
    public class PLC_program_Status
    {

        public PLC_program_Status()
        {
        }

        public Boolean HasPLCCode { get; set; }
        public Boolean isUnlocked { get; set; }
        public Boolean PLCSupport { get; set; }
    }
}
