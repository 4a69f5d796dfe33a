using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using WelriVik.Communications;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// Monitor and control (Drive_ControlMonitor) through the classes the page polls and commands with, against
    /// the workshop's E drive (address 1) set to keypad control. The page itself needs the phone's window (it
    /// keeps the screen on while it polls), so it is not run here.
    /// </summary>
    [Collection("Radio")]
    public class ControlMonitorTests : IDisposable
    {
        private readonly string _phone = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N"));
        private readonly OptiStickSmart _stick;
        private readonly SimDrive _simDrive;
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();

        static ControlMonitorTests()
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

        public ControlMonitorTests()
        {
            Android.App.Instrumentation.Current.DataDirectory = _phone;
            Forms.Init(Android.App.Application.Context, null);
            _ = typeof(WelriVik.Droid.MainActivity).Assembly;
            Radio.Clear();
            _stick = Workshop.Create(WelriVik.Droid.WebReference.DownloadService.StoreFolder);
            _simDrive = _stick.Drives.Single(d => d.IsEDrive);
            _simDrive.ControlMode = 1;
        }

        public void Dispose()
        {
            (App.CommsConnection as BLEDevice)?.Disconnect().Wait();
            App.CommsConnection = null;
            Radio.Clear();
            Directory.Delete(_phone, true);
        }

        [Fact]
        public async Task MonitorStartSetSpeedAndStopTheDrive()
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
            var drive = await new SearchForDriveHelper().GetDriveDetails(1);
            var monitor = new Drive_ControlMonitorCS { MonitorDefinition = drive.DriveDefinition.monitor[0] };

            // One poll: status (keypad mode, enable input), then the display values (speed scaling, motor speed).
            async Task<double> Poll()
            {
                var status = Assert.IsType<OptibusStatusRequest_E_DriveMessageReply>(
                    await stick.SendAndReceiveMessage(_builder.StatusAndControlRegRequest_E_drive(drive.Address)));
                Assert.True(monitor.CheckIfInKeypadMode(status.getControlMode()));
                Assert.True(status.isEnabled());
                var display = Assert.IsType<OptiBusInformationMessageReply>(
                    await stick.SendAndReceiveMessage(_builder.DisplayInformationRequest(drive.Address)));
                monitor.SpeedRangeScaling = display.getSpeedRangeScaling();
                monitor.PolePairs = display.getMotorPolePairs();
                return monitor.ConvertInternalSpeedToActual(display.getMotorSpeed());
            }

            Assert.Equal(0, await Poll());

            await stick.SendAndReceiveMessage(_builder.DriveControlMessage_Start(drive.Address));
            await stick.SendAndReceiveMessage(_builder.WriteSpeedReference(drive.Address, monitor.ConvertActualSpeedToInternal(600)));
            Assert.True(_simDrive.Running);
            Assert.Equal(600, await Poll());

            await stick.SendAndReceiveMessage(_builder.DriveControlMessage_Stop(drive.Address));
            Assert.Equal(0, await Poll());
            Assert.False(_simDrive.Running);
        }
    }
}
