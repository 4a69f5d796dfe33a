/*
 * Settings page that fills a language picker and a keyboard picker from branding data and saved
 * settings, and builds a static menu collection whose entries depend on feature flags. Changing
 * the language stores the chosen culture code, applies it to both resource classes, then rebuilds
 * the labels and menu so they show the new strings. Changing the keyboard stores the matching
 * InputType as an int. Menu taps navigate or ask for confirmation, with a flag that blocks repeat
 * taps until the awaited work ends.
 */
using System;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Helpers.Logging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class About_Settings : ContentPage
    {
        internal static Color SeperatorColour = App.CompanyColour.LightOnDark.TextSubtle;

        /// <summary>
        /// Static, so each new page replaces the instance any other code reads.
        /// </summary>
        internal static ListViewHeaderConfig ListViewHeader = null;
        /// <summary>
        /// Set while a menu tap is being handled so taps during an awaited push or alert are
        /// ignored.
        /// </summary>
        bool lockInputs = false;

        /// <summary>
        /// Static and recreated in every constructor, so a second page instance swaps the
        /// collection out for all readers.
        /// </summary>
        internal static Master_listview_Item_Collection MenuItems;

        public About_Settings()
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);

            // Both static objects are assigned before InitializeComponent, so markup reading them
            // during load sees the new instances.
            MenuItems = new Master_listview_Item_Collection();
            ListViewHeader = new ListViewHeaderConfig();
            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            Label_LanguagePicker.TextColor = Label_KeyboardPicker.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_LanguagePicker.FontSize = Label_KeyboardPicker.FontSize = 18;

            LanguagePicker.IsVisible = false;
            LanguagePicker.BackgroundColor = KeyboardPicker.BackgroundColor = Color.Transparent;
            LanguagePicker.TextColor = KeyboardPicker.TextColor = App.CompanyColour.LightOnDark.Text;

            // With a single language the picker stays hidden, though its one item is still added
            // below.
            if (App.BrandingData.SupportedLanguageDictonary.Count > 1)
            {
                LanguagePicker.IsVisible = true;
            }

            foreach (string LanguageKey in App.BrandingData.SupportedLanguageDictonary.Keys)
            {
                LanguagePicker.Items.Add(LanguageKey);
            }

            // The dictionary maps a display name (key) to a culture code (value), so the saved
            // code is looked up in reverse to find the name to select.
            var Key = App.BrandingData.SupportedLanguageDictonary.FirstOrDefault(pair => pair.Value == Helpers.Settings.DisplayLanguage);
            // If no language matches the saved value, Key.Key is null and nothing is selected.
            LanguagePicker.SelectedItem = LanguagePicker.Items.FirstOrDefault(x => x == Key.Key);

            // These two strings are the only ones GetEnumValueFromString recognises, so their text
            // must stay in step with that method.
            KeyboardPicker.Items.Add(InputType.Default.ToString());
            KeyboardPicker.Items.Add(Resource.Keyboard_DecimalNumber_UserText);

            var NumericKeyboard = App.SelectNumericKeyboard();
            var KeyboardSelected = NumericKeyboard.ToString();
            // DecimalNumber is shown by its localised text so the selection matches the second
            // item; any other InputType name that is not "Default" matches no item and nothing is
            // selected.
            if (NumericKeyboard == InputType.DecimalNumber)
                KeyboardSelected = Resource.Keyboard_DecimalNumber_UserText;

            KeyboardPicker.SelectedItem = KeyboardSelected;

            RefreshMenuOptions();
            RefreshLabels();

            lockInputs = false;
        }

        /// <summary>
        /// Refreshes the labels
        /// </summary>
        private void RefreshLabels()
        {
            this.Title = Resource.ScreenTitle_About_Settings.ToUpper();

            LanguagePicker.Title = Label_LanguagePicker.Text = Resource.About_Language;
            KeyboardPicker.Title = Label_KeyboardPicker.Text = Resource.About_Keyboard;
        }

        /// <summary>
        /// Refreshes the menu options.
        /// </summary>
        private void RefreshMenuOptions()
        {
            MenuItems.Clear();

            if (App.Features.Supports_InternetFacingSupport)
            {
                MenuItems.Add(new Master_ListView_Item(true) { Primary_Text = Resource.ScreenTitle_DDFDownload, IconSource_1 = "Composite_Setting.png", TargetType = typeof(DownloadPage), HasNavigation = true });
            }

            if (App.BrandingData.SupportsExtraFeatures && Helpers.Settings.EmbeddedMode)
            {
                MenuItems.Add(new Master_ListView_Item(true) { Primary_Text = Resource.about_RemoveExtraFeature, IconSource_1 = "Composite_Setting.png", TargetType = typeof(ExtraFeatures), HasNavigation = false });
            }
        }

        #region Event Handlers
        /// <summary>
        /// Change the language details.
        /// </summary>
        private void LanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The item text is a dictionary key, turned back into the culture code that is saved.
            var value = LanguagePicker.Items[LanguagePicker.SelectedIndex];

            Helpers.Settings.DisplayLanguage = App.BrandingData.SupportedLanguageDictonary[value];

            try
            {
                // An unknown culture name makes the constructor throw; the catch sets Culture to
                // null, so the resource classes fall back to the current UI culture.
                var cultureInfo = new CultureInfo(Helpers.Settings.DisplayLanguage);
                Tips_Resource.Culture = cultureInfo;
                Resource.Culture = cultureInfo;
            }
            catch (Exception)
            {
                Tips_Resource.Culture = null;
                Resource.Culture = null;
            }

            // Labels and menu text are read from Resource when built, so they must be rebuilt
            // after the culture changes.
            RefreshLabels();
            RefreshMenuOptions();
        }

        /// <summary>
        /// Handles the OnItemSelected event of the list view.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
            {
                return;
            }

            // The lock is set before clearing the selection, because clearing raises this handler
            // again and that call must return at once.
            lockInputs = true;
            ((ListView)sender).SelectedItem = null;

            var item = e.SelectedItem as Master_ListView_Item;

            if (item != null)
            {
                if (item.TargetType == typeof(DownloadPage))
                {
                    await Navigation.PushAsync(new DownloadPage());
                    // No return, otherwise this will lock the screen forever
                }
                else if (item.TargetType == typeof(ExtraFeatures))
                {
                    // Removal and the menu rebuild happen only when the user picks the OK button.
                    if (await DisplayAlert(Resource.Generic_Warning, Resource.about_removeExtraFeatureWarning, Resource.Generic_OkString, Resource.Generic_CancelString))
                    {
                        ExtraFeatures Removal = new ExtraFeatures();
                        Removal.RemoveExtraFeatures();
                        RefreshMenuOptions();
                    }
                }
            }

            ((ListView)sender).SelectedItem = null;
            // Released only after every awaited step, so a push or alert finishing unlocks the
            // list again.
            lockInputs = false;
        }

        /// <summary>
        /// Sets the selected keyboard setting to user device settings.
        /// </summary>
        private void KeyboardPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var value = KeyboardPicker.Items[KeyboardPicker.SelectedIndex];
            // Stored as the int value of InputType, not as the picker text.
            Helpers.Settings.NumericKeyboardSettings = GetEnumValueFromString(value);
        }
        #endregion

        /// <summary>
        /// Gets the enum value from string.
        /// </summary>
        /// <param name="KeyboardInputType">The string.</param>
        private int GetEnumValueFromString(string KeyboardInputType)
        {
            // Example: "Default" returns (int)InputType.Default; text matching neither case
            // returns the current setting, so the stored value is left unchanged.
            if (KeyboardInputType == Resource.Keyboard_DecimalNumber_UserText)
            {
                return (int)InputType.DecimalNumber;
            }
            else if (KeyboardInputType == InputType.Default.ToString())
            {
                return (int)InputType.Default;
            }

            return Helpers.Settings.NumericKeyboardSettings;
        }
    }
}
