using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using WelriVik.Communications;
using WelriVik.CopyStick;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The stick page's (CopyStickMain) jobs through the classes it calls, against the workshop's stick, which
    /// holds the E and P data sets of its drives. The P set is used: the sample E drive's type code (0x1110) does
    /// not fit the E3 stick layout, which keeps only a motor-type nibble of its low byte. The page itself needs the
    /// phone's window (it keeps the screen on while it works), so it is not run here.
    /// </summary>
    [Collection("Radio")]
    public class CopyStickTests : IDisposable
    {
        private const int PSet = 0xF3, PBlocks = 40;
        private readonly string _phone = Path.Combine(Path.GetTempPath(), "copystick-" + Guid.NewGuid().ToString("N"));
        private readonly OptiStickSmart _stick;

        static CopyStickTests()
        {
            if (Android.OS.Looper.MainLooper != null) return;
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                Android.OS.Looper.PrepareMainLooper();
                ready.Set();
                Android.OS.Looper.Loop();
            }) { IsBackground = true }.Start();
            ready.Wait();
        }

        public CopyStickTests()
        {
            Android.App.Instrumentation.Current.DataDirectory = _phone;
            Forms.Init(Android.App.Application.Context, null);
            _ = typeof(WelriVik.Droid.MainActivity).Assembly;
            Radio.Clear();
            _stick = Workshop.Create(WelriVik.Droid.WebReference.DownloadService.StoreFolder);
        }

        public void Dispose()
        {
            (App.CommsConnection as BLEDevice)?.Disconnect().Wait();
            App.CommsConnection = null;
            Radio.Clear();
            Directory.Delete(_phone, true);
        }

        /// <summary>Definitions downloaded and the stick found and connected, as the page finds it.</summary>
        private static async Task<CopyStick_MainCS> OpenStick()
        {
            Assert.True(await new DDFUpdateHelper().UpdateAndReloadDDFs());
            await App.GetDdFs;
            var discovery = new BLEDeviceDiscovery();
            var found = new TaskCompletionSource<Connection>();
            discovery.DiscoveredConnection += (s, e) => found.TrySetResult(e.ConnectionFound);
            discovery.DiscoverDevices();
            var stick = (OptistickSmart)await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            await discovery.StopDiscovery();
            await stick.Connect();
            App.CommsConnection = stick;
            return new CopyStick_MainCS();
        }

        private static int[] Values(DriveDetails drive) =>
            drive.GroupParameters.SelectMany(g => g.driveParams).Select(p => p.GetInternalCurrent(0)).ToArray();

        [Fact]
        public async Task DataSetReadToAFileIsWrittenBackAfterTheStickErasedIt()
        {
            _stick.Locked = false;
            var stick = await OpenStick();

            var contents = await stick.GetOptistickContents();
            Assert.Equal(TransferStatus.Success, contents.PDriveStatus);
            Assert.Equal("Drive 2", contents.PDrive.DriveName.Trim());
            byte[] file = ParameterSetFileMethods.CompressParameterListToByteArray(contents.PDrive);

            Assert.True(await stick.EraseOptistickData(typeof(CopyStickPDriveDataSet)));
            Assert.False(_stick.HasSet(PSet));

            var fromFile = new Parameter_Helper().GetDriveFromBytes(file);
            Assert.True(await stick.SetOptistickContents(new OptistickFileBytes { PDrive = fromFile }));
            var again = await stick.GetOptistickContents();
            Assert.Equal(TransferStatus.Success, again.PDriveStatus);
            Assert.Equal(Values(contents.PDrive), Values(again.PDrive));
        }

        [Fact]
        public async Task RenameWritesTheSticksName()
        {
            await OpenStick();

            var reply = await App.CommsConnection.SendAndReceiveMessage(new OptiBusMessageBuilder().BluetoothName_Optistick(1, "Pump room 2"));

            Assert.Equal("Pump room 2", Assert.IsType<OptiStick_BluetoothNameMessageReply>(reply).getName().TrimEnd());
            Assert.Equal("Pump room 2", _stick.Name);
        }

        [Fact]
        public async Task ALockedStickRefusesWriteAndErase()
        {
            var stored = _stick.SetWords(PSet, 0, PBlocks);
            var stick = await OpenStick();
            var contents = await stick.GetOptistickContents();

            Assert.False(await stick.SetOptistickContents(new OptistickFileBytes { PDrive = contents.PDrive }));
            Assert.False(await stick.EraseOptistickData(typeof(CopyStickPDriveDataSet)));
            Assert.True(((OptistickSmart)App.CommsConnection).IsLocked);
            Assert.Equal(stored, _stick.SetWords(PSet, 0, PBlocks));
        }
    }
}
