using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NLog;
using NLog.Config;
using NLog.Targets;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Model;
using WelriVik.Ndef;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik
{
    public partial class App
    {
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
            if (SessionRoot == null || !navigation.NavigationStack.Contains(SessionRoot))
            {
                await navigation.PopToRootAsync();
                return;
            }

            while (navigation.NavigationStack.Count > 0 && navigation.NavigationStack.Last() != SessionRoot)
            {
                await navigation.PopAsync();
            }
        }
        #endregion

        #region drive definitions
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
            GetDdFs = new Task(LoadDdFs);
        }

        /// <summary>
        /// Reads every definition file in the phone's definitions folder; only files whose signature
        /// holds are kept.
        /// </summary>
        private static void LoadDdFs()
        {
            OpeningDdFs = true;
            try
            {
                List<string> files = new fileHelper().GetDDFSFiles().ToList();
                NumberOfDdFs?.Invoke(null, new NumberOfFilesToDownloadEventArgs(files.Count));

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
                FinishedLoadingDdFs?.Invoke(null, EventArgs.Empty);
            }
        }
        #endregion

        #region files and NFC
        public static OpenedByFile OpenedByFile { get; set; }
        public static bool IsFirstRun { get; private set; }
        public static bool EnableScope => Features.Supports_PLC;
        public static InfcHelper NfcHelper => DependencyService.Get<InfcHelper>();
        public static NdefDetailsCollection NdefDetailsList { get; set; } = new NdefDetailsCollection();
        #endregion

        private static string LogFolder => Path.Combine(new fileHelper().folderPath(true), "Logs");

        /// <summary>Zips the log folder for sharing.</summary>
        public static bool CompressLogFolder(out string path)
        {
            LogManager.Flush();
            return fileHelper.CompressFolder(LogFolder, BrandingStrings.AppName + "_Logs.zip", out path);
        }

        public App()
        {
            SetUpLogging();
            IsFirstRun = Settings.AppVersion != new VersionHelper().version;

            if (Features.SupportsAppAnalytics && Settings.AnalyticsEnabled)
            {
                AppCenter.Start(APP_Resource.AppCenterKey_Android, typeof(Analytics), typeof(Crashes));
            }

            MainPage = new IntroPage_00_Master();
        }

        private static void SetUpLogging()
        {
            var config = new LoggingConfiguration();
            var file = new FileTarget("logfile")
            {
                FileName = Path.Combine(LogFolder, "app.log"),
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 5,
                Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}"
            };
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
            LogManager.Configuration = config;
        }
    }
}
