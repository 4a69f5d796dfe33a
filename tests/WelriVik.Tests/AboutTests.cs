using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PCLExt.FileStorage.Files;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The About screen's jobs: extra features, the packages list, the user manuals and the log export. The phone's
    /// storage (DROID_DATA: settings, cache, outbox) and its app folder are a fresh temp folder per test; DROID_DATA
    /// is one per process, so the tests that set it share one collection and run one at a time.
    /// </summary>
    [Collection("DROID_DATA")]
    public class AboutTests : IDisposable
    {
        private readonly string _phone = Path.Combine(Path.GetTempPath(), "about-" + Guid.NewGuid().ToString("N"));

        public AboutTests()
        {
            Environment.SetEnvironmentVariable("DROID_DATA", _phone);
            Device.PlatformServices = new PlainPlatform();
            // The Android head's file helper is not in this build yet: the app folder is a folder of the phone.
            DependencyService.Register<IFileHelper, PhoneFolder>();
        }

        public void Dispose()
        {
            Settings.EmbeddedMode = false;
            Directory.Delete(_phone, true);
        }

        private static string Outbox => Path.Combine(Environment.GetEnvironmentVariable("DROID_DATA"), "outbox");

        /// <summary>The vendor's side, from the code's own rule: phone × key, then feature × key &amp; phone.</summary>
        private static string InstallLine(string request)
        {
            long phone = (long)ulong.Parse(request);
            long key = BitConverter.ToInt64(Guid.Parse("00001101-0000-1000-8000-00805F9B34FB").ToByteArray(), 0);
            long feature = BitConverter.ToInt64(Encoding.UTF8.GetBytes(nameof(ExtraFeaturesEnum.EmbeddedMode)), 0);
            return $"{(ulong)(phone * key):D20}, {(ulong)(feature * key & phone):D20}";
        }

        private static string Install(string line)
        {
            string path = Path.Combine(PhoneFolder.Root, "unlock" + Cmn_Resource.fileEx_ExtraFeature_Install);
            File.WriteAllText(path, line + "\r\n");
            return new ExtraFeatureInstallerFile(new FileFromPath(path)).FileContents;
        }

        [Fact]
        public void RequestFileLeadsToAnInstallFileThatUnlocksEmbeddedModeAndAWrongKeyIsRefused()
        {
            new ExtraFeatures().GenerateRequestForExtraFeature(ExtraFeaturesEnum.EmbeddedMode, null);
            string request = File.ReadAllText(Path.Combine(PhoneFolder.Root, Resource.About_DeviceIdCreated + Cmn_Resource.fileEx_ExtraFeature_Request));
            Assert.Matches("^[0-9]{20}$", request);
            string line = InstallLine(request);

            // The key of another phone: the last digit of the phone part differs.
            string wrong = line.Substring(0, 19) + (char)('0' + (line[19] - '0' + 1) % 10) + line.Substring(20);
            Assert.Equal(Resource.ManageParameter_FeaturesAddedFailed, Install(wrong));
            Assert.False(Settings.EmbeddedMode);

            Assert.EndsWith("\r\n" + ExtraFeaturesEnum.EmbeddedMode, Install(line));
            Assert.True(Settings.EmbeddedMode);
        }

        [Fact]
        public void PackagesListComesFromTheEmbeddedCsvWithTheMicrosoftPackageGrouped()
        {
            new About_Plugins();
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
            page.FindByName<ListView>("FileListView").SelectedItem = App.UserMans[0];

            string message = Directory.GetFiles(Outbox, "message.txt", SearchOption.AllDirectories).Single();
            Assert.Equal("Open: " + App.UserMans[0].Url, File.ReadAllText(message).Trim());
        }

        [Fact]
        public void LogExportZipsTheLogFolderIntoTheCacheAndFailsWithoutOne()
        {
            Assert.False(App.CompressLogFolder(out _));

            string logs = Directory.CreateDirectory(Path.Combine(PhoneFolder.Root, "Logs")).FullName;
            File.WriteAllText(Path.Combine(logs, "app.log"), "INFO|About|Export logs selected\n");

            Assert.True(App.CompressLogFolder(out string zip));
            Assert.StartsWith(Path.Combine(_phone, "cache"), zip);
            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Equal("Logs/app.log", archive.Entries.Single().FullName);
            }
        }

        /// <summary>The app folder on the phone: only what the About jobs use.</summary>
        internal sealed class PhoneFolder : IFileHelper
        {
            public static string Root => Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("DROID_DATA"), "files")).FullName;
            public string folderPath(bool main) => Root;
            public void WriteText(string filename, string text) => File.WriteAllText(Path.Combine(Root, filename), text);
            public string ReadText(string filename) => File.ReadAllText(Path.Combine(Root, filename));
            public bool Exists(string filename) => File.Exists(Path.Combine(Root, filename));
            public IEnumerable<string> GetFiles() => Directory.GetFiles(Root);
            public void Delete(string filename) => File.Delete(Path.Combine(Root, filename));
            public byte[] readBytes(string filename) => File.ReadAllBytes(Path.Combine(Root, filename));
            public void writeBytes(string filename, byte[] bytes) => File.WriteAllBytes(Path.Combine(Root, filename), bytes);
            public void writeBytes(string filename, byte[] bytes, string folder) => throw new NotSupportedException();
            public bool ExistsFW(string filename) => throw new NotSupportedException();
            public void ClearDdfsFolder() => throw new NotSupportedException();
            public bool WriteDdfsFileToPhone(string fileName, byte[] contents) => throw new NotSupportedException();
            public IEnumerable<string> GetDDFSFiles() => throw new NotSupportedException();
        }

        /// <summary>Forms needs platform services before pages are built: main-thread work runs at once.</summary>
        internal sealed class PlainPlatform : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => input.GetHashCode().ToString();
            public string GetMD5Hash(string input) => GetHash(input);
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { }
            public void StartTimer(TimeSpan interval, Func<bool> callback) { }
            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }
    }
}
