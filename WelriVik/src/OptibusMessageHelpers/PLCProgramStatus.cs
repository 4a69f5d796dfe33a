/*
 * Holds three PLC program flags, which IsPLCProgramPresent fills from a drive's reply.
 */
namespace WelriVik.OptibusMessageHelpers
{
    class PLCProgramStatus
    {
        internal bool HasPLCCode { get; set; }
        internal bool IsUnlocked { get; set; }
        internal bool PLCSupport { get; set; }
    }
}
