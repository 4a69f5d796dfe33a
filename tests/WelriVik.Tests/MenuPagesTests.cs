/*
 * Drives the pages behind the main menu and the drive menu through the shared phone fixture,
 * starting each test from a fresh phone showing the main menu. Commands go through _phone.Run,
 * which returns the screen text the assertions check. SampleDrive builds a drive from a loaded
 * sample definition. SaveParameterFile stores it compressed through fileHelper, and FileValue
 * decompresses a saved file to read back one parameter's internal value. Tests that open a drive
 * use _phone.OnDriveMenu, which hands the simulated drive to a callback so the assertions can see
 * what reached it.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Nfc;
using Devices;
using DroidHost;
using WelriVik.Communications;
using WelriVik.Downloads;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;
using DownloadService = WelriVik.Droid.WebReference.DownloadService;

namespace WelriVik.Tests
{
    /// <summary>
    /// The pages that the main menu and the drive menu open (the file manager, the virtual drive setup, the
    /// parameter groups after reading a drive, the NFC error page), used as a user does on the stand-in phone.
    /// </summary>
    [Collection("Phone")]
    public class MenuPagesTests
    {
        readonly PhoneFixture _phone;

        public MenuPagesTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
            _phone.ShowMainMenu();
        }

        /// <summary>A drive of a sample definition at its first rating, as the app builds one from its definition.</summary>
        static DriveDetails SampleDrive(string driveId)
        {
            // Single throws unless exactly one loaded definition has this DriveId, so the sample
            // store must hold one file per drive.
            var sample = App.DriveDefinitionsList.Single(d => d.DriveId == driveId);
            var drive = new DriveDetails
            {
                DriveTypeName = driveId, DriveTypeNumber = sample.DriveTypeCode, DriveFirmwareVersion = sample.FirmwareVersion,
                DriveDefinition = sample.Definition, DriveRatingCode = DDF_functions.ParseHexValue(sample.Definition.paramSet[0].driveCode[0].code)
            };
            // The drive's rating code, parsed from the first drive code's hex string, selects
            // which ratings the parameter groups are built for. The same DriveDetails comes back
            // with its groups filled.
            return new DDF_functions().GetParameterGroupsFromDDF(drive);
        }

        /// <summary>A parameter file for the sample P drive, as the app writes one, saved on the phone.</summary>
        static void SaveParameterFile(string name)
        {
            new fileHelper().writeBytes(name, ParameterSetFileMethods.CompressParameterListToByteArray(SampleDrive("P2-400V"), true));
        }

        static Parameter.Parameter Find(DriveDetails drive, int group, int number) =>
            drive.GroupParameters.Single(g => g.groupNumber == group).driveParams.Single(p => p.ParameterNumber == number);

        /// <summary>
        /// Values are compared as stored integers, before any decimal scaling for display.
        /// </summary>
        static int FileValue(string name, int group, int number) =>
            Find(new Parameter_Helper().GetDriveFromBytes(new fileHelper().readBytes(name)), group, number).GetInternalCurrent(0);

        [Fact]
        public void FilesAreListedRenamedAndDeleted()
        {
            SaveParameterFile("Fan.param");

            Assert.Contains("Fan.param", _phone.Run("tap Manage Files"));
            // Renamed to its own name and overwritten, the file stays.
            _phone.Run("tap " + ManageParameterFiles.RenameText, "answer Confirm", "answer Save & Overwrite", "answer OK");
            Assert.Contains("Fan.param", new fileHelper().GetFiles());
            // Only the base name is typed; the .param extension is added.
            string screen = _phone.Run("tap " + ManageParameterFiles.RenameText, "answer Blower", "answer OK");
            Assert.Contains("Blower.param", screen);
            Assert.DoesNotContain("Fan.param", screen);

            Assert.DoesNotContain("Blower.param", _phone.Run("tap " + ManageParameterFiles.deleteText, "answer Yes"));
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
            // The three backs leave the parameter, the group and the group menu; the last one
            // leads to the save prompt that the next Run answers.
            _phone.Run("tap Basic parameters", "tap P1-02", "tap Minimum frequency", "answer 12.5", "back", "back", "back", "wait 1.5");
            Assert.StartsWith("== FILE MANAGER ==", _phone.Run("answer Confirm", "answer Save & Overwrite", "answer OK"));

            // An entry of 12.5 is stored with one decimal as 125.
            Assert.Equal(125, FileValue("Mixer.param", 1, 2));
            new fileHelper().Delete("Mixer.param");
        }

        [Fact]
        public void AFirmwareFileShowsItsReleaseNotesOnlyWhenItsSignatureHolds()
        {
            // The release notes are Base64 text ending in a NUL character; the page is expected to
            // show the text without it.
            byte[] flash = Encoding.UTF8.GetBytes("<FLASH ReleaseNotes='" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Faster transfers.\0")) + "' />");
            var signed = new SignedDataTransfer { Data = flash };
            using (var key = RSA.Create())
            {
                // The download server's key, kept beside its sample store in the source tree.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "stubs", "WebReference", "store", "store-key.pem"))) dir = dir.Parent;
                key.ImportFromPem(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "WebReference", "store", "store-key.pem")));
                // An RSA SHA-256 PKCS#1 signature over the exact data bytes, made with the store's
                // key, is the signature the app checks firmware files against.
                signed.Signature = key.SignData(flash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            string path = Path.Combine(new fileHelper().folderPath(false), "Stick.upgas");
            signed.Serialize(path);

            Assert.Contains("Faster transfers.", _phone.Run("tap Manage Files", "tap Stick.upgas"));

            // The data is replaced but the old signature is kept, so the check fails.
            signed.Data = Encoding.UTF8.GetBytes("<FLASH ReleaseNotes='" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Changed.\0")) + "' />");
            signed.Serialize(path);
            // After back leaves the notes page, opening the changed file shows no notes, and the
            // screen stays on the file manager.
            Assert.StartsWith("== FILE MANAGER ==", _phone.Run("back", "tap Stick.upgas"));
            File.Delete(path);
        }

        [Fact]
        public void AVirtualDriveIsSavedAsAParameterFile()
        {
            // The create page's fields are filled by index: name, drive type, power unit and power
            // rating.
            _phone.Run("tap Manage Files", "tap Create New File", "type #1 Pump", "pick #2 P2-400V", "pick #4 kW", "pick #5 1.5");
            string screen = _phone.Run("tap Create Parameter Set", "answer Confirm", "answer OK");

            Assert.StartsWith("== FILE MANAGER ==", screen);
            Assert.Contains("Pump.param", screen);
            var drive = new Parameter_Helper().GetDriveFromBytes(new fileHelper().readBytes("Pump.param"));
            Assert.Equal("FS2 P2-400V", drive.DisplayName);
            // The chosen 1.5 kW rating must survive saving to the file and reading it back.
            Assert.Equal(1.5, drive.PowerRating);
            new fileHelper().Delete("Pump.param");
        }

        [Fact]
        public async Task TheDrivesParametersAreReadAndAnEditReachesTheDrive()
        {
            await _phone.OnDriveMenu(1, drive =>
            {
                Assert.StartsWith("== DETAILS ==", _phone.Run("tap Edit Parameters", "wait 1"));
                _phone.Run("tap Basic parameters", "tap P1-02", "tap Minimum speed limit", "answer Yes", "answer 10.0", "wait 1");
                // The drive receives the 10.0 entry as the internal value 100.
                Assert.Equal(100, drive.Parameters.Single(p => p.Group == 1 && p.Number == 2).Values[0]);

                // The read's waiting screen has given its place to the groups.
                Assert.StartsWith("== SELECT DRIVE MODE ==", _phone.Run("back", "back", "back"));
            });
        }

        [Fact]
        public async Task UserDefaultsAFileGaveTheDriveAreChosenOnTheTransferPage()
        {
            // A file of the E drive at its defaults that carries user defaults: acceleration 20.0 s, its user default 8.0 s.
            var file = SampleDrive("E3-230V");
            file.HasUserDefaultValues = true;
            // The defaults are reset and then copied into the user defaults, so every parameter's
            // user default equals its factory default except the one set below.
            foreach (var p in file.GroupParameters.SelectMany(g => g.driveParams))
            {
                p.SetToDefault();
                p.SetInternalDefault(0, p.GetInternalCurrent(0));
            }
            // 200 is 20.0 s as the current value and 80 is 8.0 s as the user default, both with
            // one decimal.
            Find(file, 1, 3).SetInternalCurrent(0, 200);
            Find(file, 1, 3).SetInternalDefault(0, 80);
            new fileHelper().writeBytes("Fan.param", ParameterSetFileMethods.CompressParameterListToByteArray(file));

            await _phone.OnDriveMenu(1, drive =>
            {
                var accel = drive.Parameters.Single(p => p.Group == 1 && p.Number == 3);
                _phone.Run("tap Transfer Data Files", "tap Data Not Selected", "answer Fan.param", "tap Transfer Files to Drive", "answer Yes");
                // After the transfer the drive holds the file's current value, not its user
                // default.
                Assert.Equal(200, accel.Values[0]);

                // Read back, the drive has user defaults: the parameter row offers them beside the factory defaults.
                _phone.Run("tap Transfer Files to Phone", "tap Set As User Default");
                // Restoring the drive's user defaults sets acceleration to the 80 that came from
                // the file.
                _phone.Run("answer " + Resource.ParameterListMenu_UserDefaultDrive, "answer Yes", "answer OK");
                Assert.Equal(80, accel.Values[0]);
            });
        }

        [Fact]
        public void NfcSwitchedOffShowsTheErrorPageThatOpensTheNfcSettings()
        {
            NfcAdapter adapter = NfcAdapter.GetDefaultAdapter(Android.App.Application.Context);
            // The adapter is shared with the other tests in the collection, so the finally block
            // switches it back on even when an assertion fails.
            adapter.IsEnabled = false;
            try
            {
                Assert.StartsWith("== NFC NOT ENABLED ==", _phone.Run("tap Connect Via NFC"));
                _phone.Run("tap Settings");
                // Tapping Settings is checked through the host output, which must record the NFC
                // settings intent.
                Assert.Contains("android.settings.NFC_SETTINGS", _phone.Output.ToString());
            }
            finally
            {
                adapter.IsEnabled = true;
            }
        }
    }
}
