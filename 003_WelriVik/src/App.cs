using System.Collections.ObjectModel;
using System.Linq;
using NLog;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// The Forms application: the start page, the session with the stick or drive, the loaded drive
    /// definitions, and the branding, colour and feature objects that every page reads.
    /// </summary>
    public partial class App : Application
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // Static, so that they are ready before new App(): the activity reads the colours first.
        public static CompanyColours CompanyColour { get; } = new CompanyColours();
        public static ListViewColours ListViewColour { get; } = new ListViewColours();
        public static Branding BrandingData { get; } = new Branding();
        public static OTMFeatures Features { get; } = new OTMFeatures();

        /// <summary>File extensions matched by the activity, and the folder files are saved to.</summary>
        public static class FileTypes
        {
            public static readonly string ParameterFile = Cmn_Resource.fileEx_Parameter;
            public static readonly string PLCCompiledFile = Cmn_Resource.fileEx_PLC;
            public static readonly string ScopeFile = Cmn_Resource.fileEx_Scope;
            public static readonly string DdfsFile = ".ddfs";
            public static readonly string OptistickUpdateFile = Cmn_Resource.fileEx_stickFwareUpgrade;
            public static readonly string ExtraFeatureInstallationFile = Cmn_Resource.fileEx_ExtraFeature_Install;
            public static readonly string ExtraFeatureRequestFile = Cmn_Resource.fileEx_ExtraFeature_Request;
            public static readonly string firmwareDownloadLocation = "Firmware";
        }

        public static string BLEConnectionDevice => BrandingStrings.OptistickSmartName;
        public static string BLEConnectionDeviceHtml => BrandingStrings.OptistickSmartName_HTML;

        public static ObservableCollection<UserMan_Details> UserMans { get; } =
            new ObservableCollection<UserMan_Details>(BrandingData.UserManualLinks.Select(e => new UserMan_Details(e)));

        /// <summary>0 is the default keyboard; 4 the decimal number pad (Settings.NumericKeyboardSettings).</summary>
        public static Keyboard SelectNumericKeyboard()
        {
            return Settings.NumericKeyboardSettings == 4 ? Keyboard.Numeric : Keyboard.Default;
        }
    }
}
