/*
 * Checks that a language and a keyboard picked on About_Settings take effect at once (the resource
 * culture becomes "de" and the numeric keyboard choice becomes Keyboard.Default) and that a second
 * About_Settings page built afterwards shows both choices again, so they are stored somewhere
 * other than the first page.
 */
using WelriVik.Globalisation;
using WelriVik.Screens;
using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    /// <summary>About_Settings on a fresh phone: the choices are kept.</summary>
    [Collection("Phone")]
    public class AboutSettingsTests
    {
        public AboutSettingsTests(PhoneFixture phone)
        {
            phone.Fresh();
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
