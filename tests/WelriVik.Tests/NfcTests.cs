using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using DroidHost;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Ndef;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xunit;
using DownloadService = WelriVik.Droid.WebReference.DownloadService;

namespace WelriVik.Tests
{
    /// <summary>
    /// Reading and writing the stick's tag as a user does it on the stand-in phone: the main menu's NFC row, the
    /// NFC pages, MainActivity's tag handling and the simulated stick's tag, which holds the stick's data sets.
    /// </summary>
    [Collection("Phone")]
    public class NfcTests
    {
        private const int PSet = 0xF3, PBlocks = 40;
        private readonly PhoneFixture _phone;
        private readonly Shell _shell;

        public NfcTests(PhoneFixture phone)
        {
            _phone = phone;
            _shell = phone.Shell;
            _phone.Fresh();
            // The sample drive definitions, given to the app as files from another app.
            foreach (string file in Directory.GetFiles(DownloadService.StoreFolder, "*.ddfs"))
            {
                _shell.OnMain(() => _phone.Phone.OpenFile(file));
                _shell.Settle();
            }
            _shell.OnMain(_phone.Phone.LaunchApp);
            _shell.Settle();
            if (Page() is DisclaimerPage) Do("tap Accept");
            Dismiss();
        }

        /// <summary>A command of the host's user on what the screen shows now.</summary>
        private void Do(string command)
        {
            Page();
            _shell.Execute(command);
            _shell.Settle();
        }

        /// <summary>Allows what the main menu asks for at start, until no question has come for a second.</summary>
        private void Dismiss()
        {
            for (int quiet = 0; quiet < 5; quiet++)
            {
                Thread.Sleep(200);
                _shell.Settle();
                if (_phone.Phone.Dialogs.LastOrDefault() is AlertDialog dialog)
                {
                    Do("answer " + (dialog.Buttons.Any(b => b.Text == "Allow") ? "Allow" : "OK"));
                    quiet = 0;
                }
            }
        }

        private Xamarin.Forms.Page Page()
        {
            Xamarin.Forms.Page page = null;
            _shell.OnMain(() =>
            {
                _shell.Screen.Render();
                page = _shell.Screen.Page;
            });
            return page;
        }

        private static Ndef_Param_PdriveDetails PSetRead() => App.NdefDetailsList.OfType<Ndef_Param_PdriveDetails>().Single();

        private static string PTitle() => string.Format(Resource.OptiStick_FileType_P_Param, BrandingStrings.P_DriveName);

        [Fact]
        public void ReadShowsTheStickDataSetsAndOneOpensInTheParameterMenu()
        {
            Do("tap " + Resource.PrimaryScreen_ConnectToOptiStick_NFC);
            Assert.IsType<NFC_Read>(Page());

            // The tag is taken away before it is read: nothing is read, and the page waits for the tag again.
            _shell.OnMain(() =>
            {
                Android.Nfc.Tag gone = World.HoldTagToPhone();
                World.TakeTagAway();
                Android.Nfc.NfcAdapter.GetDefaultAdapter(Application.Context).DispatchTag(gone);
            });
            _shell.Settle();
            Assert.Equal(Resource.NFCRead_NofilesFoundDialog, ((AlertDialog)_phone.Phone.Dialogs.Last()).Message);
            Do("answer " + Resource.Generic_OkString);
            Do("nfc");

            Assert.IsType<NFC_Main>(Page());
            string screen = null;
            _shell.OnMain(() => screen = _shell.Screen.Render());
            Assert.Contains(PTitle() + " / Data", screen);
            Assert.Contains(string.Format(Resource.OptiStick_FileType_E_Param, BrandingStrings.E_DriveName), screen);
            // The set holds the stick's copy of the P drive: it is saved to the phone, then opened.
            Do("tap " + PTitle());
            Do("answer Read set");
            Do("answer " + Resource.Generic_OkString);
            Do("tap " + PTitle());
            Assert.IsType<DriveParameterListMenu>(Page());
            Assert.Equal(PDriveName, new Parameter_Helper().GetDriveFromBytes(PSetRead().CompressedFileBytes).DriveName);
        }

        [Fact]
        public void WriteReplacesADataSetWithAPhoneFileAndTheNextReadShowsIt()
        {
            World.Stick.Locked = false;
            Do("tap " + Resource.PrimaryScreen_ConnectToOptiStick_NFC);
            Do("nfc");
            // A parameter file on the phone: the stick's P drive with one value changed.
            DriveDetails drive = new Parameter_Helper().GetDriveFromBytes(PSetRead().CompressedFileBytes);
            RangeParameter changed = drive.GroupParameters.Where(g => !g.isReadOnlyGroup).SelectMany(g => g.driveParams)
                .OfType<RangeParameter>().First(p => p.BulkTransferIndex > 0);
            int value = changed.GetInternalCurrent(0) + 1;
            changed.SetInternalCurrent(0, value);
            new fileHelper().writeBytes("Changed" + Cmn_Resource.fileEx_Parameter, ParameterSetFileMethods.CompressParameterListToByteArray(drive));

            Page();
            // The P row's save button and context actions follow it: Clear, then Select (list texts as the screen shows them).
            int row = _shell.Screen.Items.FindIndex(i => i.Text.StartsWith(PTitle()));
            Do("tap #" + (row + 4));
            Do("answer Changed" + Cmn_Resource.fileEx_Parameter);
            Do("tap " + Resource.Optistick_transferToStick);
            Assert.IsType<NFC_Write>(Page());
            Do("nfc");
            Do("tap " + Resource.Generic_OkString);

            Assert.Equal(value, World.Stick.SetWords(PSet, 0, PBlocks)[10 + changed.BulkTransferIndex]);
            Do("tap " + Resource.Optistick_transferFromStick);
            Do("nfc");
            Assert.IsType<NFC_Main>(Page());
            DriveDetails read = new Parameter_Helper().GetDriveFromBytes(PSetRead().CompressedFileBytes);
            Assert.Equal(value, read.GroupParameters.SelectMany(g => g.driveParams).First(p => p.BulkTransferIndex == changed.BulkTransferIndex).GetInternalCurrent(0));
        }

        [Fact]
        public void PhoneWithoutNfcGetsTheNfcErrorPage()
        {
            _phone.Phone.HasNfc = false;

            Do("tap " + Resource.PrimaryScreen_ConnectToOptiStick_NFC);

            Assert.IsType<NFC_Error>(Page());
        }

        /// <summary>The drive whose copy the stick's P data set holds.</summary>
        private static string PDriveName => World.Stick.Drives.Single(d => !d.IsEDrive).Name;
    }
}
