/*
 * Holds the application-wide static state that pages read: branding, colours, features, the loaded
 * drive definitions and the current link to a stick or drive. Loading of definition files is two
 * steps: InitTask builds an unstarted task, and whoever starts it gets NumberOfDdFs, then
 * DdfOpened once per file, then FinishedLoadingDdFs. The connection-lost handlers log and forward
 * to page subscribers, and HandleConnectionLost or HandleDriveConnectionLost show an alert and
 * then unwind navigation to SessionRoot. The constructor sets up file logging, the resource
 * culture, the first-run flag and optional analytics, then shows the intro page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;
using NLog.Config;
using NLog.Targets;
using NLog;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Model;
using WelriVik.Ndef;
using WelriVik.Screens;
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
            public static readonly string firmwareDownloadLocation = "/Firmware";
        }

        #region drive definitions
        /// <summary>
        /// Starts as an empty list, so code that reads it before loading finishes gets no
        /// definitions rather than null.
        /// </summary>
        public static List<DdfQuickRead> DriveDefinitionsList { get; private set; } = new List<DdfQuickRead>();
        public static Task GetDdFs { get; private set; }
        public static bool OpeningDdFs { get; private set; }
        public static bool NeedToDownloadDdFs { get; set; }

        public static event EventHandler DdfOpened;
        public static event EventHandler NumberOfDdFs;
        public static event EventHandler FinishedLoadingDdFs;

        /// <summary>Creates, but does not start, the task that loads the definition files.</summary>
        public static void InitTask()
        {
            // The task is only constructed; nothing loads until a caller calls Start on it.
            // Calling InitTask again replaces the reference with a fresh task.
            GetDdFs = new Task(LoadDdFs);
        }

        /// <summary>
        /// Reads every definition file in the phone's definitions folder; only files whose signature
        /// holds are kept.
        /// </summary>
        private static void LoadDdFs()
        {
            // Cleared in the finally block, so it returns to false even when loading throws.
            OpeningDdFs = true;
            try
            {
                List<string> files = new fileHelper().GetDDFSFiles().ToList();
                // Raised once with the total before any file is opened. DdfOpened then fires once
                // per file, whether or not the file is kept, so a progress counter reaches exactly
                // this total.
                NumberOfDdFs?.Invoke(null, new NumberOfFilesToDownloadEventArgs(files.Count));

                // Files are collected in a local list and published in one assignment, so readers
                // see either the old list or the complete new one. If an exception escapes,
                // DriveDefinitionsList and NeedToDownloadDdFs keep their previous values.
                var loaded = new List<DdfQuickRead>();
                foreach (string file in files)
                {
                    var ddf = new DdfQuickRead(file);
                    if (ddf.IsValid)
                        loaded.Add(ddf);
                    else
                        Logger.Warn($"Definition file refused: {file}");
                    DdfOpened?.Invoke(null, EventArgs.Empty);
                }

                DriveDefinitionsList = loaded;
                // True when no file is valid, which includes an empty folder: for example, 3 files
                // that are all refused give 0 loaded and true.
                NeedToDownloadDdFs = loaded.Count == 0;
                Logger.Info($"{loaded.Count} of {files.Count} definition files loaded");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Loading the definition files failed");
                Crashes.TrackError(ex);
            }
            finally
            {
                OpeningDdFs = false;
                // Raised after both success and failure, so listeners waiting for the end of
                // loading are always released.
                FinishedLoadingDdFs?.Invoke(null, EventArgs.Empty);
            }
        }
        #endregion

        public static string BLEConnectionDevice => BrandingStrings.OptistickSmartName;
        public static string BLEConnectionDeviceHtml => BrandingStrings.OptistickSmartName_HTML;

        /// <summary>
        /// Built once when the type is initialised; BrandingData is declared above, so it is
        /// already set when this initialiser reads it.
        /// </summary>
        public static ObservableCollection<UserMan_Details> UserMans { get; } =
            new ObservableCollection<UserMan_Details>(BrandingData.UserManualLinks.Select(e => new UserMan_Details(e)));

        /// <summary>0 is the default keyboard; 4 the decimal number pad (Settings.NumericKeyboardSettings).</summary>
        public static Keyboard SelectNumericKeyboard()
        {
            // Only the stored value 4 gives the numeric keyboard; 0 or any other value falls back
            // to the default keyboard.
            return Settings.NumericKeyboardSettings == 4 ? Keyboard.Numeric : Keyboard.Default;
        }

        private static string LogFolder => Path.Combine(new fileHelper().folderPath(true), "Logs");

        /// <summary>Zips the log folder for sharing.</summary>
        public static bool CompressLogFolder(out string path)
        {
            // Flushed first so messages still buffered by NLog are in app.log before the folder is
            // zipped.
            LogManager.Flush();
            return fileHelper.CompressFolder(LogFolder, BrandingStrings.AppName + "_Logs.zip", out path);
        }

        private static void SetUpLogging()
        {
            var config = new LoggingConfiguration();
            // The live file is archived once it exceeds 1024 * 1024 = 1,048,576 bytes, and at most
            // five archives are kept, which bounds the disk used by logs.
            var file = new FileTarget("logfile")
            {
                FileName = Path.Combine(LogFolder, "app.log"),
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 5,
                Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}"
            };
            // Debug through Fatal go to the file; Trace messages are dropped.
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
            // Assigning Configuration replaces any earlier NLog setup; the constructor calls this
            // first so its later log calls reach the file.
            LogManager.Configuration = config;
        }

        #region session
        private static Connection _commsConnection;

        /// <summary>The active link to a stick or drive.</summary>
        public static Connection CommsConnection
        {
            get { return _commsConnection; }
            set { _commsConnection = value; }
        }

        public static event EventHandler OnConnectionToStickLost;
        public static event EventHandler OnConnectionToDriveLost;

        /// <summary>
        /// Only logs and forwards the same sender and arguments; the pages that subscribe decide
        /// how to react.
        /// </summary>
        public static void CommsConnection_ConnectionLost(object sender, EventArgs e)
        {
            Logger.Warn("Connection to the stick lost");
            OnConnectionToStickLost?.Invoke(sender, e);
        }

        public static void BTComms_LostConnectionToDrive(object sender, EventArgs e)
        {
            Logger.Warn("Connection to the drive lost");
            OnConnectionToDriveLost?.Invoke(sender, e);
        }

        /// <summary>The page a lost link returns to (the device search).</summary>
        public static Page SessionRoot { get; set; }
        public static Page MainMenu { get; set; }
        public static Bluetooth_Connect ConnectingScreen { get; set; }
        public static Bluetooth_DriveSelect DriveSelectScreen { get; set; }

        public static async Task HandleConnectionLost(Page page)
        {
            await page.DisplayAlert(Resource.Optistick_Connection_error.ToUpper(),
                string.Format(Resource.OptiStick_Connection_error_Message, BLEConnectionDevice), Resource.Generic_OkString);
            await PopToSessionRoot(page);
        }

        public static async Task HandleDriveConnectionLost(Page page)
        {
            await page.DisplayAlert(Resource.Generic_Warning, Resource.driveConnectionLost, Resource.Generic_OkString);
            await PopToSessionRoot(page);
        }

        /// <summary>
        /// Pops the pages above the session root off its navigation stack; without a root, back to
        /// the first page of the stack.
        /// </summary>
        public static async Task PopToSessionRoot(Page page)
        {
            INavigation navigation = page.Navigation;
            // Falls back to the first page when there is no session root or the root is not on
            // this page's stack, for example because it was already popped.
            if (SessionRoot == null || !navigation.NavigationStack.Contains(SessionRoot))
            {
                await navigation.PopToRootAsync();
                return;
            }

            // The root's own navigation: a page that is popped loses its link to the stack.
            navigation = SessionRoot.Navigation;
            // Pops one page at a time until the root is on top; the count check stops the loop if
            // the stack empties first.
            while (navigation.NavigationStack.Count > 0 && navigation.NavigationStack.Last() != SessionRoot)
            {
                await navigation.PopAsync();
            }
        }
        #endregion

        #region files and NFC
        public static OpenedByFile OpenedByFile { get; set; }
        public static bool IsFirstRun { get; private set; }
        public static bool EnableScope { get; set; }
        public static InfcHelper NfcHelper => DependencyService.Get<InfcHelper>();
        public static NdefDetailsCollection NdefDetailsList { get; set; } = new NdefDetailsCollection();
        #endregion

        public App()
        {
            SetUpLogging();
            // The language chosen in the settings holds from the start.
            Resource.Culture = Tips_Resource.Culture = new CultureInfo(Settings.DisplayLanguage);
            // Compares the stored version with the current one, so this is also true after an
            // upgrade, not only on first install.
            IsFirstRun = Settings.AppVersion != new VersionHelper().version;

            // Both the feature flag and the user setting must be on, and they are read once here,
            // so enabling analytics later does not start App Center in this constructor.
            if (Features.SupportsAppAnalytics && Settings.AnalyticsEnabled)
            {
                AppCenter.Start(APP_Resource.AppCenterKey_Android, typeof(Analytics), typeof(Crashes));
            }

            // Set last, after logging, culture and analytics are in place, so the first page
            // already sees the chosen language.
            MainPage = new IntroPage_00_Master();
        }
    }
}
