using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using DroidHost;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The start of the program as the stand-in phone runs it: the launcher activity (SplashScreen) and MainActivity
    /// run their own code on the phone's main thread, one phone for these tests.
    /// </summary>
    [Collection("Radio")]
    public class StartTests : IClassFixture<StartTests.PhoneFixture>
    {
        readonly PhoneFixture _phone;

        public StartTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Shell.OnMain(() => _phone.Phone.Task.LastOrDefault()?.FinishAffinity());
            _phone.Shell.Settle();
        }

        [Fact]
        public void LauncherIconShowsTheAppsFirstPage()
        {
            _phone.Shell.OnMain(_phone.Phone.LaunchApp);
            _phone.Shell.Settle();

            _phone.Shell.OnMain(() =>
            {
                // The splash has gone; MainActivity shows the app's main page.
                Assert.Equal(new[] { "MainActivity" }, _phone.Phone.Task.Select(a => a.GetType().Name));
                var activity = Assert.IsAssignableFrom<FormsAppCompatActivity>(_phone.Phone.Top);
                Assert.Same(Xamarin.Forms.Application.Current.MainPage, activity.Platform.CurrentPage);
                Assert.Equal(Xamarin.Forms.Device.Android, Xamarin.Forms.Device.RuntimePlatform);
                Assert.StartsWith("== ", _phone.Shell.Screen.Render());
                Assert.NotNull(_phone.Shell.Screen.Page);
            });
        }

        [Fact]
        public void FileOpenedFromAnotherAppIsSavedBeforeTheAppLoads()
        {
            string file = Path.Combine(_phone.Data, "shared" + App.FileTypes.ParameterFile);
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            _phone.Shell.OnMain(() => _phone.Phone.OpenFile(file));
            _phone.Shell.Settle();

            _phone.Shell.OnMain(() =>
            {
                Assert.True(App.OpenedByFile.SaveSucess);
                Assert.Equal(Path.GetFileName(file), App.OpenedByFile.FileName);
                // MainActivity keeps the file and closes without loading the app.
                Assert.Empty(_phone.Phone.Task);
            });
            string saved = Directory.GetFiles(Path.Combine(_phone.Data, "sdcard"), Path.GetFileName(file), SearchOption.AllDirectories).Single();
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(saved));
        }

        /// <summary>A phone whose main thread runs for the tests' lifetime, with its storage in a fresh folder.</summary>
        public sealed class PhoneFixture : IDisposable
        {
            public PhoneFixture()
            {
                Data = Path.Combine(Path.GetTempPath(), "droid-test-" + Guid.NewGuid().ToString("N"));
                var ready = new ManualResetEventSlim();
                new Thread(() =>
                {
                    Phone = Program.Start(Data, TextWriter.Null);
                    ready.Set();
                    Program.RunMainLoop(Phone);
                }) { IsBackground = true }.Start();
                ready.Wait();
                Shell = new Shell(Phone, TextReader.Null, TextWriter.Null);
            }

            public string Data { get; }

            public Phone Phone { get; private set; }

            public Shell Shell { get; }

            public void Dispose()
            {
                Shell.OnMain(() => Android.OS.Looper.MainLooper.Quit());
                Directory.Delete(Data, true);
            }
        }
    }
}
