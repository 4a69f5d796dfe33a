using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Nfc;
using Devices;
using DroidHost;
using WelriVik.Communications;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;
using DownloadService = WelriVik.Droid.WebReference.DownloadService;
using Shell = DroidHost.Shell;

namespace WelriVik.Tests
{
    /// <summary>
    /// The pages that the main menu and the drive menu open (the file manager, the virtual drive setup, the
    /// parameter groups after reading a drive, the NFC error page), used as a user does on the stand-in phone.
    /// </summary>
    [Collection(MenuPhone.Name)]
    public class MenuPagesTests
    {
        readonly MenuPhone _phone;

        public MenuPagesTests(MenuPhone phone)
        {
            _phone = phone;
            _phone.ShowMainMenu();
        }

        /// <summary>A parameter file for the sample P drive, as the app writes one, saved on the phone.</summary>
        static void SaveParameterFile(string name)
        {
            var definition = App.DriveDefinitionsList.Single(d => d.DriveId == "P2-400V").Definition;
            var drive = new DriveDetails
            {
                DriveTypeName = "P2-400V", DriveFirmwareVersion = 2.40m, DriveDefinition = definition,
                DriveRatingCode = DDF_functions.ParseHexValue(definition.paramSet[0].driveCode[0].code)
            };
            new DDF_functions().GetParameterGroupsFromDDF(drive);
            new fileHelper().writeBytes(name, ParameterSetFileMethods.CompressParameterListToByteArray(drive, true));
        }

        static int FileValue(string name, int group, int number)
        {
            var drive = new Parameter_Helper().GetDriveFromBytes(new fileHelper().readBytes(name));
            return drive.GroupParameters.Single(g => g.groupNumber == group).driveParams.Single(p => p.ParameterNumber == number).GetInternalCurrent(0);
        }

        [Fact]
        public void FilesAreListedRenamedAndDeleted()
        {
            SaveParameterFile("Fan.param");

            Assert.Contains("Fan.param", _phone.Run("tap Manage Files"));
            _phone.ContextAction("Fan.param", ManageParameterFiles.RenameText);
            string screen = _phone.Run("answer Blower", "answer OK");
            Assert.Contains("Blower.param", screen);
            Assert.DoesNotContain("Fan.param", screen);

            _phone.ContextAction("Blower.param", ManageParameterFiles.deleteText);
            Assert.DoesNotContain("Blower.param", _phone.Run("answer Yes"));
            Assert.DoesNotContain("Blower.param", new fileHelper().GetFiles());

            // Back from the file manager is the main menu: the step page between them has gone.
            Assert.Contains("Manage Files", _phone.Run("back"));
        }

        [Fact]
        public void AParameterFileOpensInTheGroupMenuAndItsEditIsSavedBack()
        {
            SaveParameterFile("Mixer.param");

            _phone.Run("tap Manage Files", "tap Mixer.param");
            Assert.StartsWith("== DETAILS ==", _phone.Run("wait 1"));
            _phone.Run("tap Basic parameters", "tap P1-02", "tap Minimum frequency", "answer 12.5", "back", "back", "back", "wait 1.5");
            Assert.StartsWith("== FILE MANAGER ==", _phone.Run("answer Confirm", "answer Save & Overwrite", "answer OK"));

            Assert.Equal(125, FileValue("Mixer.param", 1, 2));
            new fileHelper().Delete("Mixer.param");
        }

        [Fact]
        public void AVirtualDriveIsSavedAsAParameterFile()
        {
            _phone.Run("tap Manage Files", "tap Create New File", "type #1 Pump", "pick #2 P2-400V", "pick #4 kW", "pick #5 1.5");
            string screen = _phone.Run("tap Create Parameter Set", "answer Confirm", "answer OK");

            Assert.StartsWith("== FILE MANAGER ==", screen);
            Assert.Contains("Pump.param", screen);
            var drive = new Parameter_Helper().GetDriveFromBytes(new fileHelper().readBytes("Pump.param"));
            Assert.Equal("FS2 P2-400V", drive.DisplayName);
            Assert.Equal(1.5, drive.PowerRating);
            new fileHelper().Delete("Pump.param");
        }

        [Fact]
        public async Task TheDrivesParametersAreReadAndAnEditReachesTheDrive()
        {
            Radio.Clear();
            OptiStickSmart stick = Workshop.Create(DownloadService.StoreFolder);
            var discovery = new BLEDeviceDiscovery();
            var found = new TaskCompletionSource<Connection>();
            discovery.DiscoveredConnection += (s, e) => found.TrySetResult(e.ConnectionFound);
            discovery.DiscoverDevices();
            var link = (OptistickSmart)await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            await discovery.StopDiscovery();
            await link.Connect();
            App.CommsConnection = link;
            try
            {
                DriveDetails drive = await new SearchForDriveHelper().GetDriveDetails(1);
                _phone.Shell.OnMain(() => Application.Current.MainPage.Navigation.PushAsync(new Drive_ModeSelect(drive)));

                Assert.StartsWith("== DETAILS ==", _phone.Run("tap Edit Parameters", "wait 1"));
                _phone.Run("tap Basic parameters", "tap P1-02", "tap Minimum speed limit", "answer Yes", "answer 10.0", "wait 1");
                Assert.Equal(100, stick.Drives[0].Parameters.Single(p => p.Group == 1 && p.Number == 2).Values[0]);

                // The read's waiting screen has given its place to the groups.
                Assert.StartsWith("== SELECT DRIVE MODE ==", _phone.Run("back", "back", "back"));
            }
            finally
            {
                App.CommsConnection = null;
                await link.Disconnect();
                Radio.Clear();
            }
        }

        [Fact]
        public void NfcSwitchedOffShowsTheErrorPageThatOpensTheNfcSettings()
        {
            NfcAdapter adapter = NfcAdapter.GetDefaultAdapter(Android.App.Application.Context);
            adapter.IsEnabled = false;
            try
            {
                Assert.StartsWith("== NFC NOT ENABLED ==", _phone.Run("tap Connect Via NFC"));
                _phone.Run("tap Settings");
                Assert.Contains("android.settings.NFC_SETTINGS", _phone.Output.ToString());
            }
            finally
            {
                adapter.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// The phone for these tests, its main thread running for their lifetime: its storage holds the sample drive
    /// definitions and the permissions its user granted before. The start pages are not part of these jobs: each
    /// test begins at the main menu.
    /// </summary>
    public sealed class MenuPhone : IDisposable
    {
        public const string Name = "Menu phone";

        public MenuPhone()
        {
            Data = Path.Combine(Path.GetTempPath(), "menu-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Data, "shared_prefs"));
            File.WriteAllLines(Path.Combine(Data, "shared_prefs", "granted-permissions.txt"), new[]
            {
                "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION",
                "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE"
            });
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                Phone = Program.Start(Data, Output);
                ready.Set();
                Program.RunMainLoop(Phone);
            }) { IsBackground = true }.Start();
            ready.Wait();
            Shell = new Shell(Phone, TextReader.Null, TextWriter.Null);
            Shell.OnMain(() =>
            {
                Forms.Init(Android.App.Application.Context, null);
                _ = typeof(WelriVik.Droid.MainActivity).Assembly;
                foreach (string file in Directory.GetFiles(DownloadService.StoreFolder, "*.ddfs"))
                    new fileHelper().WriteDdfsFileToPhone(Path.GetFileName(file), File.ReadAllBytes(file));
            });
            Shell.OnMain(Phone.LaunchApp);
            Shell.Settle();
        }

        public string Data { get; }

        public Phone Phone { get; private set; }

        public Shell Shell { get; }

        /// <summary>What the phone has printed (what the system was asked to open...).</summary>
        public StringWriter Output { get; } = new StringWriter();

        /// <summary>A new main menu, with the drive definitions on the phone loaded.</summary>
        public void ShowMainMenu()
        {
            App.InitTask();
            App.GetDdFs.Start();
            App.GetDdFs.Wait();
            Shell.OnMain(() => Application.Current.MainPage = new NavigationPage(new MainMenu()));
            Shell.Settle();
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

        /// <summary>A long press on the file manager's row of that file, then the menu item with that text.</summary>
        public void ContextAction(string fileName, string action)
        {
            Shell.OnMain(() =>
            {
                var list = Shell.Screen.Page.FindByName<ListView>("ParameterFileList");
                var cell = (ViewCell)list.ItemTemplate.CreateContent();
                cell.BindingContext = ManageParameterFiles.FileList.Cast<FileItem>().Single(f => f.Filename == fileName);
                ((IMenuItemController)cell.ContextActions.Single(m => m.Text == action)).Activate();
            });
            Shell.Settle();
        }

        public void Dispose()
        {
            Shell.OnMain(() => Android.OS.Looper.MainLooper.Quit());
            Directory.Delete(Data, true);
        }
    }

    [CollectionDefinition(MenuPhone.Name, DisableParallelization = true)]
    public class MenuPhoneCollection : ICollectionFixture<MenuPhone>
    {
    }
}
