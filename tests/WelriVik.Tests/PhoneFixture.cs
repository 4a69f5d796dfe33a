using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.Communications;
using DroidHost;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;
using Xunit;
using DownloadService = WelriVik.Droid.WebReference.DownloadService;

namespace WelriVik.Tests
{
    /// <summary>
    /// The phone and what the app keeps for the whole process (DROID_DATA, DependencyService, the Forms platform, App's
    /// statics, Devices.Radio) are one per process: the tests that use them run in this collection, one at a time.
    /// </summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    /// <summary>
    /// The stand-in phone (stubs/DroidHost) with the Android head installed, its main thread running for the tests'
    /// lifetime. Forms runs on it as the head starts it, with the head's services, also for tests that use the app's
    /// classes without its activity. Each test begins with Fresh().
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        private int _starts;

        public PhoneFixture()
        {
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                Phone = Program.Start(NextFolder(), Output);
                ready.Set();
                Program.RunMainLoop(Phone);
            }) { IsBackground = true }.Start();
            ready.Wait();
            Shell = new Shell(Phone, TextReader.Null, TextWriter.Null);
            Shell.OnMain(() => Xamarin.Forms.Forms.Init(Android.App.Application.Context, null));
        }

        public Phone Phone { get; private set; }

        /// <summary>What the phone has printed (what the system was asked to open...).</summary>
        public StringWriter Output { get; } = new StringWriter();

        public Shell Shell { get; }

        /// <summary>The phone's storage for this test.</summary>
        public string Data => Phone.DataDirectory;

        private string NextFolder() => Directory.CreateDirectory(Path.Combine(_root, (++_starts).ToString())).FullName;

        /// <summary>
        /// A fresh start: the app of the last test, its dialogs and its link are gone; the phone has empty storage, its
        /// NFC, the default language and the workshop's devices anew.
        /// </summary>
        public void Fresh()
        {
            Shell.OnMain(() =>
            {
                Phone.Task.LastOrDefault()?.FinishAffinity();
                Phone.Dialogs.Clear();
            });
            Shell.Settle();
            (App.CommsConnection as BLEDevice)?.Disconnect().Wait();
            App.CommsConnection = null;
            App.OpenedByFile = null;
            Phone.DataDirectory = NextFolder();
            Environment.SetEnvironmentVariable("DROID_DATA", Data);
            Phone.HasNfc = true;
            Resource.Culture = Tips_Resource.Culture = null;
            World.Create();
        }

        /// <summary>
        /// A new main menu, the start pages passed: the phone's storage holds the sample drive definitions, loaded, and
        /// the permissions its user granted before.
        /// </summary>
        public void ShowMainMenu()
        {
            Directory.CreateDirectory(Path.Combine(Data, "shared_prefs"));
            File.WriteAllLines(Path.Combine(Data, "shared_prefs", "granted-permissions.txt"), new[]
            {
                "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION",
                "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE"
            });
            foreach (string file in Directory.GetFiles(DownloadService.StoreFolder, "*.ddfs"))
                new fileHelper().WriteDdfsFileToPhone(Path.GetFileName(file), File.ReadAllBytes(file));
            Shell.OnMain(Phone.LaunchApp);
            Shell.Settle();
            App.InitTask();
            App.GetDdFs.Start();
            App.GetDdFs.Wait();
            Shell.OnMain(() => Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new MainMenu()));
            Shell.Settle();
        }

        /// <summary>The workshop's stick found by a scan and connected: the phone's link (App.CommsConnection).</summary>
        public async Task<OptistickSmart> ConnectStick()
        {
            var discovery = new BLEDeviceDiscovery();
            var found = new TaskCompletionSource<Connection>();
            discovery.DiscoveredConnection += (s, e) => found.TrySetResult(e.ConnectionFound);
            discovery.DiscoverDevices();
            var link = (OptistickSmart)await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            await discovery.StopDiscovery();
            await link.Connect();
            App.CommsConnection = link;
            return link;
        }

        /// <summary>The workshop's stick connected, the drive at the address read as the drive list reads it, and its
        /// menu open; the test starts there. The page on top is left before the link ends, so a page that polls the
        /// drive stops with it.</summary>
        public async Task OnDriveMenu(int address, Action<Devices.SimDrive> test)
        {
            var link = await ConnectStick();
            try
            {
                DriveDetails drive = await new SearchForDriveHelper().GetDriveDetails(address);
                Shell.OnMain(() => Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Drive_ModeSelect(drive)));
                Run("wait 0.5");
                test(World.Stick.Drives.Single(d => d.Address == address));
            }
            finally
            {
                Run("back", "wait 0.5");
                App.CommsConnection = null;
                await link.Disconnect();
            }
        }

        /// <summary>Runs the user's commands, each once the app has settled; returns the screen after the last.</summary>
        public string Run(params string[] commands)
        {
            string screen = null;
            Shell.OnMain(() => screen = Shell.Screen.Render());
            foreach (string command in commands)
            {
                Shell.Execute(command);
                Shell.Settle();
                Shell.OnMain(() => screen = Shell.Screen.Render());
            }
            return screen;
        }

        public void Dispose()
        {
            Shell.OnMain(() => Android.OS.Looper.MainLooper.Quit());
            NLog.LogManager.Configuration = null;
            Directory.Delete(_root, true);
        }
    }
}
