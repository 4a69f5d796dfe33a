/*
 * Exercises four About jobs against a reset phone and the Android head's app folder. The
 * extra-feature test has ExtraFeatures write a request file, derives the matching install line in
 * InstallLine, then feeds a damaged line and the correct one to ExtraFeatureInstallerFile through
 * a file in the app folder, checking Settings.EmbeddedMode after each. The other tests build a
 * page or call an App helper directly, then check the static list, the outbox message file or the
 * zip that is left behind.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PCLExt.FileStorage.Files;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The About screen's jobs on a fresh phone: extra features, the packages list, the user manuals and the log
    /// export, with the app folder of the Android head's file helper.
    /// </summary>
    [Collection("Phone")]
    public class AboutTests
    {
        private readonly PhoneFixture _phone;
        private readonly string _appFolder;

        public AboutTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
            // Request, install and log files are all read and written under this folder, so the
            // checks below match the app's own paths.
            _appFolder = new fileHelper().folderPath(true);
        }

        /// <summary>The vendor's side, from the code's own rule: phone × key, then feature × key &amp; phone.</summary>
        private static string InstallLine(string request)
        {
            // Parsing as ulong and then casting to long keeps the bits, so a request above
            // long.MaxValue turns negative rather than failing.
            long phone = (long)ulong.Parse(request);
            // All three products below overflow silently in the default unchecked context;
            // formatting each back as ulong with D20 fills exactly 20 digits, since 20 is the
            // width of ulong.MaxValue.
            long key = BitConverter.ToInt64(Guid.Parse("00001101-0000-1000-8000-00805F9B34FB").ToByteArray(), 0);
            long feature = BitConverter.ToInt64(Encoding.UTF8.GetBytes(nameof(ExtraFeaturesEnum.EmbeddedMode)), 0);
            // & binds looser than *, so the second field is (feature * key) & phone.
            return $"{(ulong)(phone * key):D20}, {(ulong)(feature * key & phone):D20}";
        }

        private string Install(string line)
        {
            string path = Path.Combine(_appFolder, "unlock" + Cmn_Resource.fileEx_ExtraFeature_Install);
            File.WriteAllText(path, line + "\r\n");
            // The installer reads the file just written, which ends in CRLF; its FileContents is
            // the result message the tests compare.
            return new ExtraFeatureInstallerFile(new FileFromPath(path)).FileContents;
        }

        [Fact]
        public void RequestFileLeadsToAnInstallFileThatUnlocksEmbeddedModeAndAWrongKeyIsRefused()
        {
            new ExtraFeatures().GenerateRequestForExtraFeature(ExtraFeaturesEnum.EmbeddedMode, null);
            string request = File.ReadAllText(Path.Combine(_appFolder, Resource.About_DeviceIdCreated + Cmn_Resource.fileEx_ExtraFeature_Request));
            // Twenty digits matches the D20 width that InstallLine also uses for each field.
            Assert.Matches("^[0-9]{20}$", request);
            string line = InstallLine(request);

            // The key of another phone: the last digit of the phone part differs.
            string wrong = line.Substring(0, 19) + (char)('0' + (line[19] - '0' + 1) % 10) + line.Substring(20);
            // wrong differs only at index 19, the last digit of the first field: 7 becomes 8, and
            // 9 wraps to 0.
            Assert.Equal(Resource.ManageParameter_FeaturesAddedFailed, Install(wrong));
            Assert.False(Settings.EmbeddedMode);

            Assert.EndsWith("\r\n" + ExtraFeaturesEnum.EmbeddedMode, Install(line));
            Assert.True(Settings.EmbeddedMode);
        }

        [Fact]
        public void PackagesListComesFromTheEmbeddedCsvWithTheMicrosoftPackageGrouped()
        {
            // Only built for its side effect of filling the static Plugins list.
            new About_Plugins();
            // ToDictionary throws on a repeated Plugin name, so this also checks that names are
            // unique.
            var plugins = About_Plugins.Plugins.ToDictionary(p => p.Plugin);

            // The grouped packages come after the others, under their group's name.
            Assert.Equal(new[] { "NLog", "morelinq", "Antlr3.Runtime", "Xamarin.Forms" }, plugins.Keys);
            Assert.Equal("NLog 6.2.2", plugins["NLog"].PluginVersion);
            Assert.Equal("", plugins["Xamarin.Forms"].Version);
        }

        [Fact]
        public void AManualRowOpensItsLinkThroughTheLauncher()
        {
            var page = new About_UserMan();
            // Setting SelectedItem stands in for the user tapping the first manual's row.
            page.FindByName<ListView>("FileListView").SelectedItem = App.UserMans[0];

            // Single fails unless exactly one message.txt was written anywhere under the outbox.
            string message = Directory.GetFiles(Path.Combine(_phone.Data, "outbox"), "message.txt", SearchOption.AllDirectories).Single();
            Assert.Equal("Open: " + App.UserMans[0].Url, File.ReadAllText(message).Trim());
        }

        [Fact]
        public void LogExportZipsTheLogFolderIntoTheCacheAndFailsWithoutOne()
        {
            // A reset phone has no Logs folder yet, so compression reports failure.
            Assert.False(App.CompressLogFolder(out _));

            string logs = Directory.CreateDirectory(Path.Combine(_appFolder, "Logs")).FullName;
            File.WriteAllText(Path.Combine(logs, "app.log"), "INFO|About|Export logs selected\n");

            Assert.True(App.CompressLogFolder(out string zip));
            Assert.StartsWith(Path.Combine(_phone.Data, "cache"), zip);
            using (var archive = ZipFile.OpenRead(zip))
            {
                // The entry name carries the "Logs/" prefix, so the folder itself is zipped, not
                // only the files in it.
                Assert.Equal("Logs/app.log", archive.Entries.Single().FullName);
            }
        }
    }
}
