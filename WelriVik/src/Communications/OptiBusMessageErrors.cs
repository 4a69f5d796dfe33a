namespace WelriVik
{
    /// <summary>
    /// Error codes of an Optibus error reply that the link itself acts on. NotInMode: the stick is
    /// no longer in drive mode, so the drive behind it is gone.
    /// </summary>
    public enum OptiBusMessageErrors
    {
        NotInMode = 0xFE
    }

    /// <summary>
    /// Requests after which NotInMode is the expected answer: a system reset restarts the stick
    /// (bootloader control), which leaves drive mode.
    /// </summary>
    public static class RW08MessageTypes
    {
        public const int RW08SystemReset = 0xE5;
    }
}
