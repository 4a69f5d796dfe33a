/*
 * Declares this brand's feature switches and numeric limits as read-only properties that each
 * return a constant, so the class holds no state and every instance gives the same answers.
 * Enabling or disabling a feature for the brand means editing the returned literal here; nothing
 * can change it at run time.
 */
namespace WelriVik
{
    public class OTMFeatures
    {
        public bool Supports_NFC
        {
            get { return true; }
        }

        public bool Supports_InternetFacingSupport
        {
            get { return true; }
        }

 

       public byte BrandCode
        {
            get {
                // Returned as a single byte; the cast keeps the literal typed as byte rather than
                // int.
                return (byte)0x00;  //OTM
            }
        }
 

        public bool Supports_E
        {
            get { return true; }
        }

        public bool Supports_P
        {
            get { return true; }
        }

        public bool Supports_Eco
        {
            get { return true; }
        }

        public bool Supports_PLC
        {
            get { return true; }
        }

        public bool Supports_OptistickSmart
        {
            get { return true; }
        }


        public bool Supports_ChangingPinCode
        {
            get { return true; }
        }

        public bool Supports_Optistick2
        {
            get { return false; }
        }

        public string Optistick2Filter
        {
            get { return "Optistick"; }
        }

        public bool Supports_DriveBLE
        {
            get { return false; }
        }

        public bool Supports_AutoConnectIfOneDrive
        {
            get { return false; }
        }

        public bool GetGroupNameFromDDF
        {
            get { return false; }
        }

        public bool UseAlternativeParameterNumber
        {
            get { return false; }
        }

        public bool UsesSquareCompositeDriveIcon
        {
            get { return false; }
        }

        /// <summary>
        /// Kept as a double, so a version is held as one number, such as 3.0, rather than as
        /// separate major and minor parts.
        /// </summary>
        public double E3MinimumFirmwareVersion
        {
            get { return 3.0; }
        }

        public bool showsUsageAgreementEveryStartup
        {
            get { return false; }
        }

        public bool IsOptistickSmartUpdatesAllowed
        {
            get { return false; }
        }

        public bool IsCheckingForDdfsUpdatesAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// These limits are plain integers, and each drive's parameter and group limits are
        /// separate properties, so each one can be changed without touching the others.
        /// </summary>
        public int MaxCurrentParameterNumber_EDrive
        {
            get { return 8; }
        }

        public int MaxCurrentGroupNumber_PDrive
        {
            get { return 1; }
        }

        public int MaxCurrentParameterNumber_PDrive
        {
            get { return 8; }
        }

        public bool SupportsAppAnalytics
        {
            get { return true; }
        }

    }
}
