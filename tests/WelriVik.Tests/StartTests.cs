using System.IO;
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>
    /// The start of the program as the stand-in phone runs it: the launcher activity (SplashScreen) and MainActivity
    /// run their own code on the phone's main thread.
    /// </summary>
    [Collection("Phone")]
    public class StartTests
    {
        readonly PhoneFixture _phone;

        public StartTests(PhoneFixture phone)
        {
            _phone = phone;
            _phone.Fresh();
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

            // A file of a type the app does not know is not saved, and the failure is kept for the main menu.
            string unknown = Path.Combine(_phone.Data, "notes.txt");
            File.WriteAllText(unknown, "x");
            _phone.Shell.OnMain(() => _phone.Phone.OpenFile(unknown));
            _phone.Shell.Settle();
            Assert.False(App.OpenedByFile.SaveSucess);
            Assert.Equal("failed", App.OpenedByFile.FileName);
        }
    }
}
