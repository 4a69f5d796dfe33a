/*
 * Supplies the app's brand-specific language choices and a catalogue of product manual links, all
 * built once in the constructor. The language map keys are display names and its values are
 * two-letter culture codes, so a picker can show the key and pass on the value. Each manual entry
 * pairs an icon file name, a product title containing inline HTML bold tags, and a web address,
 * and the list keeps the order written here. Both collections have public setters, so any holder
 * of the instance can replace them after construction.
 */
using System.Collections.Generic;
using BrandingBaseTypes;

namespace WelriVik
{
    public class Branding
    {
        public Branding()
        {
            // Adding a language needs the visible name as key and its code as value; keys must be
            // unique, or the collection initializer throws ArgumentException at construction.
            SupportedLanguageDictonary = new Dictionary<string, string>()
            {
                {"English","en" },
                {"Deutsch","de" }

            };

            // The titles below contain HTML, so whatever displays them must render markup rather
            // than show plain text.
            UserManualLinks = new List<UserManualEntry>()
            {
                new UserManualEntry()
                {
                    // Only this entry takes its title from the localized resource class; the other
                    // titles are fixed strings that stay the same in every language.
                    Icon = "Composite_Stick.png",
                    ProductName = Globalisation.APP_Resource.OptistickBrandedName_html,
                    Url = "https://www.drives.example/variable-frequency-drives/options/optistick-smart"
                },
                 new UserManualEntry()
                {
                    Icon = "logo.png",
                    ProductName = "<b>OPTITOOLS</b>",
                    Url = "https://www.drives.example/variable-frequency-drives/software"
                },
                  new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> E3",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-e3"
                },
                   new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> E3 1ph",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-e3-single-phase"
                },
                  new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> P2",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-p2"
                },
                    new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> ECO",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-eco"
                },
                     new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> Elevator",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-elevator"
                },
                       new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> Coolvert",
                    Url = "https://www.drives.example/coolvert"
                },

                     new UserManualEntry()
                {
                    Icon = "Composite_GenDrive.png",
                    ProductName = "<b>OPTIDRIVE</b> Compact 2",
                    Url = "https://www.drives.example/variable-frequency-drives/optidrive-compact-2"
                },

            };
        }


        /// <summary>
        /// Constant true, with no way to switch it per instance.
        /// </summary>
        public bool SupportsExtraFeatures
        {
            get { return true; }
        }

        public Dictionary<string, string> SupportedLanguageDictonary { get; set; }

        public List<UserManualEntry> UserManualLinks { get; set; }

    }

}
