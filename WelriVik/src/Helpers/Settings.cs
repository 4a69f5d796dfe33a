using WelriVik.Globalisation;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace WelriVik.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        #region Setting Constants

        /// <summary>
        /// These key strings identify each stored value. Renaming one, here or in the literals
        /// below, makes its getter fall back to the default and leaves the old entry unread.
        /// </summary>
        private const string SettingsKey = "settings_key";
        /// <summary>
        /// Read once when the class initialises, not on every get, so the default stays at the
        /// value seen at that time. The resource names the language ("English"); the setting holds
        /// its code ("en"), as the settings page stores it.
        /// </summary>
        private static readonly string DisplayLanguageDefault = App.BrandingData.SupportedLanguageDictonary[APP_Resource.DefaultLanguage];
        private static readonly bool FileManager_IsVerticalDefault = false;
        private static readonly bool EmbeddedModeDefault = false;
        private static readonly bool HideDriveHeaderDefault = false;
        private static readonly string SettingsDefault = string.Empty;
        private static readonly string DefaultAppVersion = string.Empty;
        /// <summary>
        /// Returned when no keyboard choice has been stored yet.
        /// </summary>
        private static readonly int DefaultNumericKeyboardSettings = 4;
        private static readonly bool DefaultAcceptedTerms = false;
        private static readonly string DriveNameDefault = string.Empty;
        /// <summary>
        /// Default for every file manager index setting. -1 stands for no stored selection, so an
        /// explicitly stored -1 reads the same as a value never stored.
        /// </summary>
        private static readonly int ReadOnlyIndex = -1;
        #endregion

        /// <summary>
        /// Gets the app's universal settings.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                // Resolved on each access instead of being cached in a field.
                return CrossSettings.Current;
            }
        }

        #region Property

        /// <summary>
        /// Returns the stored general settings.
        /// Default value: <c>String.Empty</c>.
        /// </summary>
        public static string GeneralSettings
        {
            // Returns an empty string until a value is stored under SettingsKey.
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        /// <summary>
        /// Returns the stored app display language.
        /// Default value: <c>DisplayLanguageDefault</c>.
        /// </summary>
        public static string DisplayLanguage
        {
            get { return AppSettings.GetValueOrDefault("DisplayLanguage", DisplayLanguageDefault); }
            set { AppSettings.AddOrUpdateValue("DisplayLanguage", value); }
        }

        /// <summary>
        /// Returns the stored FileManager_IsVertical.
        /// Default value: <c>FileManager_IsVerticalDefault</c>.
        /// </summary>
        public static bool FileManager_IsVertical
        {
            // A setter overwrites any earlier value under the same key. A getter never writes, so
            // the default itself is not stored.
            get { return AppSettings.GetValueOrDefault("FileManager_IsVertical", FileManager_IsVerticalDefault); }
            set { AppSettings.AddOrUpdateValue("FileManager_IsVertical", value); }
        }
        /// <summary>Returns the stored embeddedMode.</summary>
        public static bool EmbeddedMode
        {
            get { return AppSettings.GetValueOrDefault("EmbeddedMode", EmbeddedModeDefault); }
            set { AppSettings.AddOrUpdateValue("EmbeddedMode", value); }
        }
		/// <summary>Returns the stored hideDriveHeader.</summary>
        public static bool HideDriveHeader
        {
            get { return AppSettings.GetValueOrDefault("HideDriveHeader", HideDriveHeaderDefault); }
            set { AppSettings.AddOrUpdateValue("HideDriveHeader", value); }
        }
        /// <summary>Returns the stored analytics setting.</summary>
        public static bool AnalyticsEnabled
        {
            // Defaults to true, so analytics count as enabled until false is stored.
            get { return AppSettings.GetValueOrDefault("AnalyticsEnabled", true); }
            set { AppSettings.AddOrUpdateValue("AnalyticsEnabled", value); }
        }

        /// <summary>Returns the app version user deny.</summary>
        public static string AppVersion
        {
            // Empty until a version is stored, so at first no version counts as denied.
            get { return AppSettings.GetValueOrDefault("AppVersion", DefaultAppVersion); }
            set { AppSettings.AddOrUpdateValue("AppVersion", value); }
        }
        /// <summary>Returns the NumericKeyboard seleted.</summary>
        public static int NumericKeyboardSettings
        {
            get { return AppSettings.GetValueOrDefault("NumericKeyboardSettings", DefaultNumericKeyboardSettings); }
            set { AppSettings.AddOrUpdateValue("NumericKeyboardSettings", value); }
        }

       
        /// <summary>Returns the app AcceptedTerms.</summary>
        public static bool AcceptedTerms
        {
            // False until stored, so terms count as not accepted on first run.
            get { return AppSettings.GetValueOrDefault("AcceptedTerms", DefaultAcceptedTerms); }
            set { AppSettings.AddOrUpdateValue("AcceptedTerms", value); }
        }



        /// <summary> Returns the Files manager last DriveName.</summary>
        public static string DriveName
        {
            get { return AppSettings.GetValueOrDefault("DriveName", DriveNameDefault); }
            set { AppSettings.AddOrUpdateValue("DriveName", value); }
        }

        /// <summary> Returns the Files manager last DriveTypeIndex.</summary>
        public static int DriveTypeIndex
        {
            // Each index keeps its own key and starts at ReadOnlyIndex independently of the
            // others.
            get { return AppSettings.GetValueOrDefault("DriveTypeIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("DriveTypeIndex", value); }
        }

        /// <summary> Returns the Files manager last SoftwareVersionIndex.</summary>
        public static int SoftwareVersionIndex
        {
            get { return AppSettings.GetValueOrDefault("SoftwareVersionIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("SoftwareVersionIndex", value); }
        }

        /// <summary> Returns the Files manager last OutputPhasesIndex.</summary>
        public static int OutputPhasesIndex
        {
            get { return AppSettings.GetValueOrDefault("OutputPhasesIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("OutputPhasesIndex", value); }
        }

        /// <summary> Returns the Files manager last PowerUnitIndex.</summary>
        public static int PowerUnitIndex
        {
            get { return AppSettings.GetValueOrDefault("PowerUnitIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("PowerUnitIndex", value); }
        }

        /// <summary> Returns the Files manager last PowerRatingIndex.</summary>
        public static int PowerRatingIndex
        {
            get { return AppSettings.GetValueOrDefault("PowerRatingIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("PowerRatingIndex", value); }
        }

        /// <summary> Returns the Files manager last SizeIndex.</summary>
        public static int SizeIndex
        {
            get { return AppSettings.GetValueOrDefault("SizeIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("SizeIndex", value); }
        }

        /// <summary> Returns the Files manager last VoltageIndex.</summary>
        public static int VoltageIndex
        {
            get { return AppSettings.GetValueOrDefault("VoltageIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("VoltageIndex", value); }
        }

        /// <summary> Returns the Files manager last InputPhaseIndex.</summary>
        public static int InputPhaseIndex
        {
            get { return AppSettings.GetValueOrDefault("InputPhaseIndex", ReadOnlyIndex); }
            set { AppSettings.AddOrUpdateValue("InputPhaseIndex", value); }
        }
      
        #endregion
    }
}
