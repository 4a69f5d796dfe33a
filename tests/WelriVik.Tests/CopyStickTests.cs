/*
 * Drives the stick management page against the shared World.Stick: each test connects the phone to
 * the stick, pushes CopyStickMain on the main thread, runs user steps through the phone's script,
 * and then checks the stick's stored words, its name or files in the app folder. Cleanup in
 * OnStickPage always drops the connection and clears the radio, so the next test starts
 * unconnected. The tests that save a file delete it again at the end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Devices;
using DroidHost;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The stick's page (CopyStickMain), as the connect page opens it, used on the stand-in phone against the
    /// workshop's stick (World.Stick, locked until the user unlocks it at the stick), which holds the E and P data sets
    /// of its drives. The P set's row is #8, its save button #9 and its long-press actions Clear #10 and Select #11;
    /// the rename is the first toolbar item (#20).
    /// </summary>
    [Collection("Phone")]
    public class CopyStickTests
    {
        /// <summary>
        /// PSet is the set id passed to SetWords and HasSet, and PBlocks is the number of blocks
        /// that Values reads from it.
        /// </summary>
        private const int PSet = 0xF3, PBlocks = 40;
        private static readonly string MustBeUnlocked = Resource.Generic_OptiStickMustBeUnlocked.Split('\n')[0].Trim();
        private readonly PhoneFixture _phone;

        public CopyStickTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
            _phone.ShowMainMenu();
        }

        /// <summary>The stick found and connected, and its page open.</summary>
        private async Task OnStickPage(Action<OptiStickSmart> test)
        {
            // Kept before connecting, so the test compares against the same stick object the page
            // talks to.
            OptiStickSmart stick = World.Stick;
            var link = await _phone.ConnectStick();
            try
            {
                // Navigation must run on the main thread, so the push goes through the shell's
                // OnMain.
                _phone.Shell.OnMain(() => Application.Current.MainPage.Navigation.PushAsync(new CopyStickMain()));
                // The half-second wait lets the page appear before its heading is checked.
                Assert.StartsWith("== OPTISTICK MANAGEMENT ==", _phone.Run("wait 0.5"));
                test(stick);
            }
            finally
            {
                // Clearing the app's connection before Disconnect means no page goes on using a
                // closing link.
                App.CommsConnection = null;
                await link.Disconnect();
                Radio.Clear();
            }
        }

        /// <summary>The words of a stored P set that hold parameter values (after the header, before the name).</summary>
        private static int[] Values(OptiStickSmart stick) => stick.SetWords(PSet, 0, PBlocks).Skip(10).Take(280).ToArray();

        [Fact]
        public async Task ADataSetIsReadSavedErasedAndWrittenBackFromItsFile()
        {
            await OnStickPage(stick =>
            {
                // A snapshot taken before any change, for the round trip checked at the end.
                var stored = Values(stick);
                Assert.Contains(Resource.Transfer_DataNotSaved, _phone.Run("tap Transfer from Optistick"));
                // Save the read set as "pump", then dismiss the confirmation.
                _phone.Run("tap #9", "answer pump", "answer " + Resource.Generic_OkString);
                // A non-null readBytes shows that the file really landed in the app folder.
                Assert.NotNull(new fileHelper().readBytes("pump" + Cmn_Resource.fileEx_Parameter));

                // Clear is refused while the stick is locked, so it is unlocked at the stick
                // first.
                _phone.Run("unlock", "tap #10");
                Assert.False(stick.HasSet(PSet));

                // The file is chosen by its full name with the parameter extension.
                _phone.Run("tap #11", "answer pump" + Cmn_Resource.fileEx_Parameter);
                string screen = _phone.Run("tap Transfer to Optistick");
                // No dialog on screen means the upload went through without an error or a lock
                // warning.
                Assert.False(screen.Contains("<< dialog"), screen);
                // The written words equal the snapshot, so save, erase and upload round-trip the
                // values.
                Assert.Equal(stored, Values(stick));
                new fileHelper().Delete("pump" + Cmn_Resource.fileEx_Parameter);
            });
        }

        [Fact]
        public async Task ADataSetReadAgainAfterItsSaveMustBeSavedBeforeItIsEdited()
        {
            await OnStickPage(stick =>
            {
                _phone.Run("tap Transfer from Optistick", "tap #9", "answer job17_Pb", "answer " + Resource.Generic_OkString);
                // Reading again after the save makes the page treat the set as unsaved.
                _phone.Run("tap Transfer from Optistick");
                string screen = _phone.Run("tap #8");
                // Only the warning's first line is matched, since the screen text may break or
                // trim the rest.
                Assert.True(screen.Contains(Resource.Transfer_SaveBeforeEditWarning.Split('\n')[0].Trim()), screen);
                _phone.Run("answer " + Resource.Generic_OkString);
                new fileHelper().Delete("job17_Pb" + Cmn_Resource.fileEx_Parameter);
            });
        }

        [Fact]
        public async Task AnEditedDataSetIsSavedOnceAndNotAgainWhenTheSetIsOpenedLater()
        {
            await OnStickPage(stick =>
            {
                _phone.Run("tap Transfer from Optistick", "tap #9", "answer pump", "answer " + Resource.Generic_OkString);
                // Changes P1-02 to 12.5, climbs back out three levels and waits for the page to
                // react.
                _phone.Run("tap #8", "tap Basic parameters", "tap P1-02", "tap Minimum frequency", "answer 12.5", "back", "back", "back", "wait 1.5");
                // Confirm the change, choose Save & Overwrite for the existing file, then dismiss
                // the notice.
                _phone.Run("answer Confirm", "answer Save & Overwrite", "answer " + Resource.Generic_OkString);

                // Opening and leaving the set again raises no dialog, so the edit is not offered
                // for saving twice.
                string screen = _phone.Run("tap #8", "back", "wait 1.5");
                Assert.False(screen.Contains("<< dialog"), screen);
                new fileHelper().Delete("pump" + Cmn_Resource.fileEx_Parameter);
            });
        }

        [Fact]
        public async Task RenameWritesTheSticksName()
        {
            await OnStickPage(stick =>
            {
                // After the new name, No declines the page's follow-up question.
                _phone.Run("tap #20", "answer Pump room 2", "answer " + Resource.Generic_No_string);
                Assert.Equal("Pump room 2", stick.Name);
            });
        }

        [Fact]
        public async Task ALockedStickRefusesTheUploadAndTheErase()
        {
            await OnStickPage(stick =>
            {
                var stored = Values(stick);
                // The set is read from the stick, but the stick is never unlocked in this test.
                _phone.Run("tap Transfer from Optistick");

                string screen = _phone.Run("tap Transfer to Optistick");
                Assert.True(screen.Contains(MustBeUnlocked), screen);
                _phone.Run("answer " + Resource.Generic_OkString);
                // Erase shows the same lock warning as the upload.
                Assert.Contains(MustBeUnlocked, _phone.Run("tap #10"));
                _phone.Run("answer " + Resource.Generic_OkString);

                // Neither refused action changed the stored values.
                Assert.Equal(stored, Values(stick));
            });
        }
    }
}
