/*
 * Support page that lists entries and, when a row carrying a URL is chosen, logs and tracks that
 * choice and opens the URL with the system launcher. A flag blocks reentry while a selection is
 * handled, and the selection is cleared afterwards so the same row can be chosen again.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NLog;
using Microsoft.AppCenter.Analytics;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_UserMan : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public static Color SeperatorColour { get; } = App.CompanyColour.LightOnDark.TextSubtle;
        public static ListViewHeaderConfig ListViewHeader { get; } = new ListViewHeaderConfig();

        private bool lockInputs;

        public About_UserMan()
        {
            global::Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Globalisation.Resource.generic_back);

            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            Title = Globalisation.Resource.ScreenTitle_Support.ToUpper();
        }

        protected override void OnAppearing()
        {
            // Reset on each appearance, so input is accepted again even if an earlier selection
            // left the flag set.
            lockInputs = false;
            base.OnAppearing();

        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
                return;

            lockInputs = true;

            // Yields null when the selection was cleared or is not a UserMan_Details; the check
            // below skips both.
            var item = e.SelectedItem as UserMan_Details;

            if (item != null && !string.IsNullOrEmpty(item.Url))
            {
                var message = $"Opening support for {item.Primary_Text}";
                Logger.Info(message);
                Analytics.TrackEvent(message);
                Launcher.OpenAsync(new Uri(item.Url));
            }

            ((ListView)sender).SelectedItem = null;

            lockInputs = false;
        }
    }
}
