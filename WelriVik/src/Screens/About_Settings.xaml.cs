/*
 * Builds the about and settings screen, where the user picks the display language, the numeric
 * keyboard style and analytics opt-in, and a menu lists extra actions. The constructor fills the
 * language picker, builds the menu and sets the label texts. A language change stores the new
 * setting, switches the resource cultures and then rebuilds the other pickers, the labels and the
 * menu so every string uses the new language. BlockAnalyticsChangeEvent keeps selections made in
 * code from counting as user changes to analytics. Menu taps are serialised with lockInputs.
 * Keyboard and analytics changes are written straight to Helpers.Settings.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using NLog;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_Settings : ContentPage
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger(); 
        /// <summary>
        /// Static, so every instance of the page shares one collection; RefreshMenuOptions clears
        /// it and refills it.
        /// </summary>
        internal static Master_listview_Item_Collection MenuItems { get; } = new Master_listview_Item_Collection();
        internal static Color SeperatorColour = App.CompanyColour.LightOnDark.TextSubtle;
        private bool lockInputs;
        private int labelFontSize = 18;

        /// <summary>
        /// Static, and replaced with a new instance each time the page is constructed.
        /// </summary>
        internal static ListViewHeaderConfig ListViewHeader = null;

        /// <summary>
        /// Starts true so analytics selections made in code during construction are ignored by
        /// Analytic_SelectedIndexChanged. It is only cleared at the end of the constructor.
        /// </summary>
        private bool BlockAnalyticsChangeEvent { get; set; } = true;//initial state

        public About_Settings()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            ListViewHeader = new ListViewHeaderConfig();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            ConfigureLanguagePicker();
            RefreshMenuOptions();
            RefreshLabels();
            lockInputs = false;
            BlockAnalyticsChangeEvent = false;
        }

        void RefreshPickers()
        {
            ConfigureAnalyticPicker();
            ConfigureKeyboardPicker();
        }

        void ConfigureAnalyticPicker()
        {
            AnalyticPicker.Items.Clear();
            // The whole analytics row is hidden when the feature set has no app analytics, but the
            // picker is still filled.
            AnalyticStackLayout.IsVisible = App.Features.SupportsAppAnalytics;
            Label_Analytic.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Analytic.FontSize = labelFontSize;
            AnalyticPicker.TextColor = App.CompanyColour.LightOnDark.Text;
            AnalyticPicker.BackgroundColor = Color.Transparent;
            AnalyticPicker.Items.Add(Resource.Analytics_Enabled);
            AnalyticPicker.Items.Add(Resource.Analytics_Disabled);
            // Clearing the items above resets the selection, so the stored setting is selected
            // again here.
            AnalyticPicker.SelectedItem = Helpers.Settings.AnalyticsEnabled ? Resource.Analytics_Enabled : Resource.Analytics_Disabled;
        }

        void ConfigureLanguagePicker()
        {
            LanguagePicker.Items.Clear();
            Label_LanguagePicker.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_LanguagePicker.FontSize = labelFontSize;
            LanguagePicker.IsVisible = false;
            LanguagePicker.BackgroundColor = Color.Transparent;
            LanguagePicker.TextColor = App.CompanyColour.LightOnDark.Text;
            // The picker is only shown when there is a real choice, meaning two or more languages.
            if(App.BrandingData.SupportedLanguageDictonary.Count > 1)
            {
                LanguagePicker.IsVisible = true;
            }
            // The keys are the names shown to the user, and the values are culture names stored in
            // DisplayLanguage.
            foreach(var l in App.BrandingData.SupportedLanguageDictonary.Keys)
            {
                LanguagePicker.Items.Add(l);
            }
            // If no language matches the saved value, Key.Key is null and nothing is selected.
            var Key = App.BrandingData.SupportedLanguageDictonary.FirstOrDefault(pair => pair.Value == Helpers.Settings.DisplayLanguage);
            LanguagePicker.SelectedItem = LanguagePicker.Items.FirstOrDefault(x => x == Key.Key);
            // LanguagePicker_SelectedIndexChanged returns early on index -1 and so would not fill
            // the analytic and keyboard pickers, so they are filled here directly.
            if (LanguagePicker.SelectedIndex == -1)
            {
                RefreshPickers();
            }
        }

        void ConfigureKeyboardPicker()
        {
            KeyboardPicker.Items.Clear();
            Label_KeyboardPicker.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_KeyboardPicker.FontSize = labelFontSize;
            KeyboardPicker.TextColor = App.CompanyColour.LightOnDark.Text;
            KeyboardPicker.BackgroundColor = Color.Transparent;
            KeyboardPicker.Items.Add(Resource.Transfer_Default);
            KeyboardPicker.Items.Add(Resource.Keyboard_DecimalNumber_UserText);
            // The keyboard in use decides the selection: Keyboard.Numeric maps to the decimal
            // entry, and anything else maps to the default entry.
            var selection = App.SelectNumericKeyboard() == Keyboard.Numeric 
                ? Resource.Keyboard_DecimalNumber_UserText
                : Resource.Transfer_Default;
            KeyboardPicker.SelectedItem = selection;
        }

        void RefreshLabels()
        {
            Title = Resource.ScreenTitle_About_Settings.ToUpper();
            // Each picker title reuses the same resource text as its label.
            LanguagePicker.Title = Label_LanguagePicker.Text = Resource.About_Language;
            KeyboardPicker.Title = Label_KeyboardPicker.Text = Resource.About_Keyboard;
            AnalyticPicker.Title = Label_Analytic.Text = Resource.Analytics;
            
        }

        /// <summary>
        /// Builds the menu in a fixed order. The download entry appears only with internet-facing
        /// support, and the remove entry only when branding supports extra features and embedded
        /// mode is on. The system settings entry always comes last. TargetType acts as a tag that
        /// OnItemSelected switches on.
        /// </summary>
        void RefreshMenuOptions()
        {
            MenuItems.Clear();
            if (App.Features.Supports_InternetFacingSupport)
            {
                MenuItems.Add(new Master_ListView_Item(true)
                {
                    Primary_Text = Resource.ScreenTitle_DDFDownload,
                    IconSource_1 = "Composite_Setting.png",
                    TargetType = typeof(DownloadPage),
                    HasNavigation = true
                });
            }

            if (App.BrandingData.SupportsExtraFeatures && Helpers.Settings.EmbeddedMode)
            {
                MenuItems.Add(new Master_ListView_Item(true)
                {
                    Primary_Text = Resource.about_RemoveExtraFeature,
                    IconSource_1 = "Composite_Setting.png",
                    TargetType = typeof(ExtraFeatures),
                    HasNavigation = false
                });
            }
            
            // typeof(App) here does not mean a page to navigate to. OnItemSelected reads it as a
            // request to open the OS settings for the app.
            MenuItems.Add(new Master_ListView_Item(true)
            {
                Primary_Text = Resource.About_showAppSettings,
                IconSource_1 = "Composite_Setting.png",
                TargetType = typeof(App),
                HasNavigation = false
            });
        }

        void LanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(LanguagePicker.SelectedIndex == -1)
            {
                return;
            }
            
            // RefreshPickers below clears and refills the analytics picker and sets its selection,
            // so without this flag the analytics handler would run and ask to close the app.
            BlockAnalyticsChangeEvent = true;
            var selection = LanguagePicker.Items[LanguagePicker.SelectedIndex];

            Helpers.Settings.DisplayLanguage = App.BrandingData.SupportedLanguageDictonary[selection];

            try
            {
                // The culture is changed before the refresh calls so the rebuilt labels and picker
                // items use the new language's strings.
                var language = new CultureInfo(Helpers.Settings.DisplayLanguage);
                Resource.Culture = Tips_Resource.Culture = language;
                Logger.Info($"Culture changed to {Resource.Culture}");
            }
            catch (Exception ex)
            {
                // If the culture name is rejected, both resource sets fall back to the default
                // culture. The failing name stays stored in DisplayLanguage.
                Tips_Resource.Culture = null; //reset culture
                Resource.Culture = null; //reset culture
                Logger.Error(ex, $"Changing culture to {Helpers.Settings.DisplayLanguage} failed");
            }
            RefreshPickers();
            RefreshLabels();
            RefreshMenuOptions();
            BlockAnalyticsChangeEvent = false;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This flag keeps a second tap from starting another navigation or alert while one is
            // still awaited.
            if (lockInputs)
            {
                return;
            }

            lockInputs = true;
            
            ((ListView)sender).SelectedItem = null;
            
            var item = e.SelectedItem as Master_ListView_Item;

            if (item != null)
            {
                if (item.TargetType == typeof(DownloadPage))
                {
                    Logger.Info("Download page selected");
                    Analytics.TrackEvent("Download ddfs selected from About settings");
                    await Navigation.PushAsync(new DownloadPage());                    
                }
                else if(item.TargetType == typeof(ExtraFeatures))
                {
                    Logger.Info("Remove extra feature selected");
                    var answer = await DisplayAlert(Resource.Generic_Warning, Resource.about_removeExtraFeatureWarning, Resource.Generic_OkString, Resource.Generic_CancelString);
                    if (answer)
                    {
                        Logger.Info("Extra feature removed");
                        Analytics.TrackEvent("Extra feature removed");
                        var extraFeatures = new ExtraFeatures();
                        extraFeatures.RemoveExtraFeatures();
                        // The menu is rebuilt so it shows the state after removal.
                        RefreshMenuOptions();
                    }
                }
                else if (item.TargetType == typeof(App))
                {
                    Logger.Info("System app settings opened");
                    Analytics.TrackEvent("System app settings opened");
                    AppInfo.ShowSettingsUI();
                }
            }
            
            ((ListView)sender).SelectedItem = null;

            lockInputs = false;
        }

        void KeyboardPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (KeyboardPicker.SelectedIndex == -1)
            {
                return;
            }

            var selection = KeyboardPicker.Items[KeyboardPicker.SelectedIndex];
            // This handler also runs after selections made in code, so RefreshPickers writes back
            // the value that matches the current selection.
            Helpers.Settings.NumericKeyboardSettings = GetEnumValueFromString(selection);
        }

        /// <summary>
        /// The text is compared with the current culture's resource strings, which is why the
        /// pickers are refilled after a language change. For example, picking the decimal entry
        /// stores 4 and the default entry stores 0. Any other text keeps the stored value.
        /// </summary>
        int GetEnumValueFromString(string KeyboardInputType)
        {
            if(KeyboardInputType == Resource.Keyboard_DecimalNumber_UserText)
            {
                return 4;
            }

            if(KeyboardInputType == Resource.Transfer_Default)
            {
                return 0;
            }

            return Helpers.Settings.NumericKeyboardSettings;
        }

        async void Analytic_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (AnalyticPicker.SelectedIndex == -1)
            {
                return;
            }

            // This skips selections made in code during construction and during a language change.
            if (BlockAnalyticsChangeEvent)
            {
                return;
            }

            var selection = AnalyticPicker.Items[AnalyticPicker.SelectedIndex];

            if (String.IsNullOrEmpty(selection))
            {
                return;
            }
            
            // The new value is stored before the prompt, so answering no keeps the change saved
            // and only skips closing the app.
            Helpers.Settings.AnalyticsEnabled = selection == Resource.Analytics_Enabled;
            // The logged text is the localised picker entry, not a fixed value.
            Logger.Info("Analytics " + selection);
            bool answer = await DisplayAlert("", Resource.ChangeAnalyticsMsg , Resource.Generic_Yes_string, Resource.Generic_No_string);
            if(answer)
            {
                var closeApp = new Helpers.CloseApp();
                closeApp.CloseApplication();
            }
        }
    }
}
