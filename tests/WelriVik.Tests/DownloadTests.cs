using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WelriVik.Downloads;
using DownloadService = WelriVik.Droid.WebReference.DownloadService;
using WelriVik.Helpers;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// Downloading the drive definitions (DownloadPage's job): DDFUpdateHelper and WebServicesHelper fetch them from
    /// the download server stand-in into the phone's definitions folder, then App loads the signed ones. Each test
    /// serves its own copy of the sample store to a fresh phone.
    /// </summary>
    [Collection("Phone")]
    public class DownloadTests : IDisposable
    {
        private const string EDrive = "E3-230V_01_V0310.ddfs";
        private static readonly string SampleStore = DownloadService.StoreFolder;
        private readonly string _store;

        public DownloadTests(PhoneFixture phone)
        {
            phone.Fresh();
            _store = Directory.CreateDirectory(Path.Combine(phone.Data, "store")).FullName;
            foreach (string file in Directory.GetFiles(SampleStore, "*.ddfs"))
                File.Copy(file, Path.Combine(_store, Path.GetFileName(file)));
            DownloadService.StoreFolder = _store;
        }

        public void Dispose()
        {
            DownloadService.StoreFolder = SampleStore;
        }

        /// <summary>One run of the page's download; returns the number of files it announced.</summary>
        private static async Task<int> Download()
        {
            int announced = -1;
            var updater = new DDFUpdateHelper();
            updater.NumberOfFilesToDownloadUpdate += (sender, e) => announced = ((NumberOfFilesToDownloadEventArgs)e).NumberOfFiles;
            Assert.True(await updater.UpdateAndReloadDDFs());
            await App.GetDdFs;
            return announced;
        }

        private static string[] PhoneDefinitions()
        {
            return new fileHelper().GetDDFSFiles().Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }

        [Fact]
        public async Task DefinitionsArriveLoadAndASecondRunFindsNothingNew()
        {
            string[] served = Directory.GetFiles(_store).Select(Path.GetFileName).OrderBy(name => name).ToArray();

            Assert.Equal(served.Length, await Download());
            Assert.Equal(served, PhoneDefinitions());
            Assert.Equal(served.Length, App.DriveDefinitionsList.Count);

            Assert.Equal(0, await Download());
            Assert.Equal(served, PhoneDefinitions());
        }

        [Fact]
        public async Task DefinitionChangedInTheStoreAfterSigningIsRefused()
        {
            string path = Path.Combine(_store, EDrive);
            var signed = SignedDataTransfer.Deserialize(path);
            signed.Data = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(signed.Data).Replace("firmwareVersion=\"3.10\"", "firmwareVersion=\"3.20\""));
            signed.Serialize(path);

            await Download();

            Assert.DoesNotContain(App.DriveDefinitionsList, ddf => Path.GetFileName(ddf.Filename) == EDrive);
            Assert.Single(App.DriveDefinitionsList);
            // The refused copy does not count as present: the update check still asks for it.
            Assert.Equal(new[] { EDrive }, (await new DDFUpdateHelper().IsDdfUpdateAvailable()).neededFiles);
        }

        [Fact]
        public async Task NewerFileVersionReplacesTheOlderOne()
        {
            await Download();
            File.Move(Path.Combine(_store, EDrive), Path.Combine(_store, "E3-230V_02_V0310.ddfs"));
            // The newer file cannot be written (a folder holds its name): the run fails and the older file stays.
            string blocked = Path.Combine(Path.GetDirectoryName(new fileHelper().GetDDFSFiles().First()), "E3-230V_02_V0310.ddfs");
            Directory.CreateDirectory(blocked);
            Assert.False(await new DDFUpdateHelper().UpdateAndReloadDDFs());
            Assert.Contains(EDrive, PhoneDefinitions());
            Directory.Delete(blocked);

            Assert.Equal(1, await Download());

            Assert.Contains("E3-230V_02_V0310.ddfs", PhoneDefinitions());
            Assert.DoesNotContain(EDrive, PhoneDefinitions());
        }
    }
}
