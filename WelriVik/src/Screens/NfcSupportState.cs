/*
 * Outcomes of an NFC capability check with explicit values, from Unknown through unsupported and
 * disabled cases to Supported.
 */
namespace WelriVik.Screens
{
    public enum NfcSupportState
    {
        Unknown = 0,

        NotSupported = 1,
        NotSupportedHardware = 2,
        NotSupportedOs = 3,

        NotEnabledDevice = 4,

        ReadOnly = 5,

        Supported = 6
    }
}
