using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using WelriVik.Globalisation;
using Xamarin.Forms;
using Xunit;
using DroidHost;

namespace WelriVik.Tests
{
    /// <summary>
    /// Monitor and control, opened from the drive menu on the stand-in phone, on the workshop's E drive (address 1),
    /// whose control mode the user sets in Edit Parameters. The page polls the drive for as long as it is open, so the
    /// phone never settles: each command is followed by a wait for what it should bring.
    /// </summary>
    [Collection("Phone")]
    public class ControlMonitorTests
    {
        private static readonly string MustBeUnlocked = Resource.Generic_OptiStickMustBeUnlocked.Split('\n')[0].Trim();
        private readonly PhoneFixture _phone;

        public ControlMonitorTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
            _phone.ShowMainMenu();
        }

        private string Screen()
        {
            string screen = null;
            _phone.Shell.OnMain(() => screen = _phone.Shell.Screen.Render());
            return screen;
        }

        private bool OnMain(Func<bool> condition)
        {
            bool result = false;
            _phone.Shell.OnMain(() => result = condition());
            return result;
        }

        /// <summary>The user's command on the screen as it is now, then a wait of up to 10 s for its effect (checked
        /// off the main thread).</summary>
        private void Do(string command, Func<bool> until)
        {
            Screen();
            _phone.Shell.Execute(command);
            for (int i = 0; i < 100 && !until(); i++) Thread.Sleep(100);
            Assert.True(until(), command);
        }

        private bool Shows(string text) => Screen().Contains(text);

        private bool Enabled(string button) => OnMain(() => _phone.Shell.Screen.Page.FindByName<Button>(button).IsEnabled);

        /// <summary>In Edit Parameters the user opens the control mode (P1-12), agrees to unlock a locked stick, and
        /// picks an option, then goes back to the drive menu.</summary>
        private void ChooseControlMode(string option)
        {
            _phone.Run("tap Edit Parameters", "wait 1", "tap Basic parameters", "tap P1-12", "tap Control mode",
                "answer " + Resource.Generic_Yes_string, "answer " + option, "wait 1");
            Assert.StartsWith("== SELECT DRIVE MODE ==", _phone.Run("back", "back", "back"));
        }

        private const string Keypad = "Keypad control, forward only";

        [Fact]
        public async Task InKeypadModeTheDriveIsUnlockedSetToASpeedStartedStoppedAndResetAfterATrip()
        {
            await _phone.OnDriveMenu(1, drive =>
            {
                ChooseControlMode(Keypad);
                Do("tap Control & Monitor", () => Shows(Resource.DriveStatus_Stopped));
                // #8 is the lock button, #2 the speed gauge, #5 and #6 the start and stop (or reset) buttons.
                Do("tap #8", () => Shows(Resource.monitorAndControl_unlockWarning));
                Do("answer " + Resource.Generic_accept, () => Enabled("ControlButton"));
                Do("tap #2", () => Shows(Resource.MonitorAndControl_SetSpeedReference));
                // Start sends the reference the page shows, so it waits until the drive's new one shows.
                Do("answer 600", () => drive.SpeedReference == 600 && Shows("Target: 600 rpm"));
                Do("tap #5", () => drive.Running && drive.Speed == 600 && Shows("600 rpm"));
                Do("tap #6", () => !drive.Running && Shows(Resource.DriveStatus_Stopped));
                Do("trip 1", () => Shows(Resource.Generic_Reset));
                Do("tap #6", () => drive.TripCode == 0 && Shows(Resource.DriveStatus_Stopped));
                // Where a comma is the decimal separator, "300,0" is 300 rpm.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Do("tap #2", () => Shows(Resource.MonitorAndControl_SetSpeedReference));
                    Do("answer 300,0", () => drive.SpeedReference == 300);
                }
                finally
                {
                    CultureInfo.DefaultThreadCurrentCulture = null;
                }
            });
        }

        [Fact]
        public async Task ControlsStayLockedOnALockedStickAndOutsideKeypadMode()
        {
            await _phone.OnDriveMenu(1, drive =>
            {
                // Keypad control, then the user locks the stick at the stick.
                ChooseControlMode(Keypad);
                _phone.Run("lock");
                Do("tap Control & Monitor", () => Shows(Resource.DriveStatus_Stopped));
                Do("tap #8", () => Shows(MustBeUnlocked));
                Do("answer " + Resource.Generic_OkString, () => !Shows(MustBeUnlocked));
                _phone.Run("back");

                // The stick unlocked again, the drive back in terminal control.
                ChooseControlMode("Terminal control");
                Do("tap Control & Monitor", () => Shows(Resource.DriveStatus_Stopped));
                Do("tap #8", () => Shows(Resource.OptibusError_0x07));
                Do("answer " + Resource.Generic_OkString, () => !Shows(Resource.OptibusError_0x07));
                Assert.False(Enabled("ControlButton"));
            });
        }
    }
}
