using System;
using System.IO;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>About_Settings on a fresh phone (settings in a temp DROID_DATA): the choices are kept.</summary>
    [Collection("DROID_DATA")]
    public class AboutSettingsTests : IDisposable
    {
        private readonly string _phone = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

        public AboutSettingsTests()
        {
            Environment.SetEnvironmentVariable("DROID_DATA", _phone);
            Device.PlatformServices = new AboutTests.PlainPlatform();
        }

        public void Dispose()
        {
            Resource.Culture = Tips_Resource.Culture = null;
            Directory.Delete(_phone, true);
        }

        [Fact]
        public void LanguageAndKeyboardChosenInSettingsAreKeptForTheNextVisit()
        {
            var page = new About_Settings();
            page.FindByName<Picker>("LanguagePicker").SelectedItem = "Deutsch";
            page.FindByName<Picker>("KeyboardPicker").SelectedItem = Resource.Transfer_Default;
            Assert.Equal("de", Resource.Culture.Name);
            Assert.Equal(Keyboard.Default, App.SelectNumericKeyboard());

            var again = new About_Settings();
            Assert.Equal("Deutsch", again.FindByName<Picker>("LanguagePicker").SelectedItem);
            Assert.Equal(Resource.Transfer_Default, again.FindByName<Picker>("KeyboardPicker").SelectedItem);
        }
    }
}
