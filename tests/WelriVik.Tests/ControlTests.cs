using Xamarin.Forms;
using Xunit;

namespace WelriVik.Tests
{
    public class ControlTests
    {
        // The virtual drive's name entry (VirtualDriveSetup.xaml) carries this behaviour with 30.
        [Fact]
        public void EntryWithLengthValidatorKeepsOnlyItsFirstMaxLengthCharacters()
        {
            var entry = new Entry();
            entry.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 30 });
            entry.Text = new string('a', 29) + "bcd";
            Assert.Equal(new string('a', 29) + "b", entry.Text);
        }

        // About, installed packages: one row of InstalledPackages.csv whose author holds a comma.
        [Fact]
        public void PackageRowKeepsACommaInsideAQuotedField()
        {
            var plugin = Plugin_Details.FromCsv("Lib.A,1.2.0,https://l.example,https://c.example,\"Jane Doe, John Roe\",MIT,Lib");
            Assert.Equal("Jane Doe, John Roe", plugin.Author);
            Assert.Equal("MIT", plugin.LicenceType);
            Assert.Equal("Lib", plugin.PluginGroup);
        }
    }
}
