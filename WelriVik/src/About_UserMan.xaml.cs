/*
 * Shows a list of entries and hands the Url of a tapped entry to the platform launcher, so that it
 * opens outside the app. The constructor sets the back title, a fresh shared list header, the
 * background and an upper-cased title. OnAppearing and OnItemSelected share the lockInputs flag,
 * which ignores selections while one is being handled.
 */
using System;
using WelriVik;
using WelriVik.Globalisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BrandingBaseTypes;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_UserMan : ContentPage
    {
        #region Static Variables

        /// <summary>
        /// Static, so it is read once when the type initialises and is shared by every instance.
        /// </summary>
        public static Xamarin.Forms.Color SeperatorColour = App.CompanyColour.LightOnDark.TextSubtle; // This is the line that separates contents
        public static ListViewHeaderConfig ListViewHeader = null;
        public static ListViewHeaderConfig Header = null;
        public static Master_listview_Item_Collection MenuItems;

        #endregion Static Variables

        #region Local Variables

        private bool lockInputs;
        private OrientationHelper oh = new OrientationHelper();
        private TapGestureRecognizer tapGesture = new TapGestureRecognizer();

        #endregion Local Variables

        #region Constructors

        public About_UserMan()
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            // Each new page replaces this shared header for all users of the static field.
            ListViewHeader = new ListViewHeaderConfig();

            InitializeComponent();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = Resource.ScreenTitle_Support.ToUpper();
        }

        #endregion Constructors

        #region Local Procedures

        protected override void OnAppearing()
        {
            // Clearing the flag here lets taps work again after returning to the page.
            lockInputs = false;
            base.OnAppearing();
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs == true)
                return;
            else
                lockInputs = true;

            ((ListView)sender).SelectedItem = null;

            // Items that are not UserMan_Details become null and are ignored.
            var TappedItem = e.SelectedItem as UserMan_Details;
            if (TappedItem != null)
            {
                // An empty Url means nothing opens.
                if (TappedItem.Url != "")
                {
                    // The call is not awaited, so the lock below is released before the launch
                    // finishes.
                    Launcher.OpenAsync(new Uri(TappedItem.Url));
                }
            }

            ((ListView)sender).SelectedItem = null;
            lockInputs = false;
        }

        #endregion
    }
}
