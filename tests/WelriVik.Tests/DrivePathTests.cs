using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Devices;
using DroidHost;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Screens;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// From the main menu to a drive, as the user does it on the stand-in phone: find the stick, connect (with the
    /// stick's forced PIN change), list its drives, open one, and lose the link. Each test starts the app afresh
    /// next to a new locked stick with the E and P drives of the sample definitions (addresses 1 and 2).
    /// </summary>
    [Collection("Phone")]
    public class DrivePathTests
    {
        readonly PhoneFixture _phone;

        public DrivePathTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
            // The definitions the phone has downloaded before, in its definitions folder, loaded.
            string folder = Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath + APP_Resource.App_Directory + "/ddfs/";
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "store"), "*.ddfs"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            App.InitTask();
            App.GetDdFs.Start();
            App.GetDdFs.Wait();
        }

        OptiStickSmart Stick => World.Stick;

        string Screen()
        {
            string text = null;
            _phone.Shell.OnMain(() => text = _phone.Shell.Screen.Render());
            return text;
        }

        /// <summary>Waits until the screen shows the text (in the open dialog, if any), answering the start-up
        /// questions (agreement, permissions) on the way.</summary>
        string WaitFor(string text) => WaitUntil(top => top.Contains(text), "\"" + text + "\"");

        string WaitUntil(Func<string, bool> done, string what)
        {
            var time = Stopwatch.StartNew();
            while (true)
            {
                string screen = Screen();
                // What is under an open dialog cannot be reached yet.
                string top = screen.Substring(Math.Max(0, screen.LastIndexOf("<< dialog")));
                if (done(top)) return screen;
                if (time.Elapsed.TotalSeconds > 20) throw new TimeoutException("no " + what + " on the screen:\n" + screen);
                if (top.Contains("[Allow]")) Do("answer Allow");
                else if (top.Contains(Resource.PermissionInformation)) Do("answer " + Resource.Generic_OkString);
                else if (screen.Contains("[" + Resource.Generic_accept + "]")) Do("tap " + Resource.Generic_accept);
                else Thread.Sleep(100);
            }
        }

        void Do(string command)
        {
            Screen();
            _phone.Shell.Execute(command);
            _phone.Shell.Settle();
        }

        /// <summary>Main menu, drive search, stick chosen, its PIN changed, chosen again: the drive list.</summary>
        void ConnectToStick()
        {
            _phone.Shell.OnMain(_phone.Phone.LaunchApp);
            // The menu asks for the permissions first.
            WaitUntil(top => top.Contains(Resource.PrimaryScreen_ConnectToDrive_BT) && WelriVik.Helpers.PermissionHelper.CheckAllPermissionsStatus().Result is var granted
                             && granted.LocationGranted && granted.StorageGranted, "main menu with the permissions granted");
            Do("tap " + Resource.PrimaryScreen_ConnectToDrive_BT);
            WaitFor(Stick.Name);
            Do("tap " + Stick.Name);
            WaitFor(Resource.PinPadPrompt);
            Do("answer 123456");
            WaitFor(Stick.Name);
            Do("tap " + Stick.Name);
            WaitFor(Title(Resource.ScreenTitle_Drive_Select));
        }

        static string Title(string format) => "== " + string.Format(format, BrandingStrings.DriveName).ToUpper() + " ==";

        [Fact]
        public void ScanAndConnectChangesTheFactoryPinFirst()
        {
            ConnectToStick();

            // The first link asked for a new PIN and ended; the second one bonded with it.
            Assert.Equal("123456", Stick.Pin);
            Assert.Equal("123456", Radio.BondKey(Stick.Address));
            var link = Assert.IsType<OptistickSmart>(App.CommsConnection);
            Assert.True(link.IsConnected);
            Assert.Equal(Stick.Name, link.Name);
        }

        [Fact]
        public void DriveSearchListsBothDrivesWithTheirDefinitionsAndOpensOne()
        {
            ConnectToStick();
            WaitFor("P2-400V");
            WaitFor("E3-230V");

            var drives = Bluetooth_DriveSelect.BluetoothDriveSelectList.OrderBy(d => d.Address).ToList();
            Assert.Equal(new[] { 1, 2 }, drives.Select(d => d.Address));
            Assert.All(drives, d => Assert.NotNull(d.DriveDefinition));
            Assert.Equal(new[] { DriveTypeEnum.Edrive, DriveTypeEnum.Pdrive }, drives.Select(d => d.DriveType));

            Do("tap P2-400V");
            string menu = WaitFor(Title(Resource.ScreenTitle_Drive_ModeSelect));
            // The header names the drive and its address.
            Assert.Contains("FS2 P2-400V", menu);
            Assert.Contains("02 V2.40", menu);
        }

        [Fact]
        public void ADriveAtAddress0IsReaddressedOnlyOnceTheStickIsUnlocked()
        {
            SimDrive drive = Stick.Drives.First(d => d.IsEDrive);
            drive.Address = 0;
            ConnectToStick();
            WaitFor("E3-230V");

            // The user keeps the stick locked: the drive stays at 0 and its menu does not open.
            Do("tap E3-230V");
            WaitFor(Resource.RemoteUnlockTitle);
            Do("answer " + Resource.Generic_No_string);
            WaitFor(string.Format(Resource.Generic_OptiStickMustBeUnlocked, BrandingStrings.OptistickSmartName_short).Split('\n')[0].Trim());
            Do("answer " + Resource.Generic_OkString);
            Assert.True(Stick.Locked);
            Assert.Equal(0, drive.Address);

            // Unlocked, the drive takes the new address.
            WaitFor("E3-230V");
            Do("tap E3-230V");
            WaitFor(Resource.RemoteUnlockTitle);
            Do("answer " + Resource.Generic_Yes_string);
            WaitFor("input: ");
            Do("answer 5");
            WaitFor(Title(Resource.ScreenTitle_Drive_ModeSelect));
            Assert.False(Stick.Locked);
            Assert.Equal(5, drive.Address);
        }

        [Fact]
        public void ALostLinkReturnsToTheDeviceSearch()
        {
            ConnectToStick();
            WaitFor("P2-400V");
            Do("tap P2-400V");
            WaitFor(Title(Resource.ScreenTitle_Drive_ModeSelect));

            Do("drop");
            WaitFor(Resource.Optistick_Connection_error.ToUpper());
            Do("answer " + Resource.Generic_OkString);

            WaitFor(Title(Resource.ScreenTitle_BT_Detect_Drives));
            _phone.Shell.OnMain(() =>
            {
                Assert.IsType<Bluetooth_Detect_Drive>(_phone.Shell.Screen.Page);
                Assert.Same(App.SessionRoot, _phone.Shell.Screen.Page);
            });
        }
    }
}
