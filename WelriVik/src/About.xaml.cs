using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_Main : ContentPage
    {
        /// <summary>
        /// Making all in put screens return false until data has been saved
        /// </summary>
        bool lockInputs = false;


        /// <summary>
        /// Static, so every instance shares one collection. RefreshLabels replaces it with a new
        /// collection on each call.
        /// </summary>
        public static Master_listview_Item_Collection MenuItems;

        public static ListViewHeaderConfig ListViewHeader;

        public About_Main()
        {
            NavigationPage.SetBackButtonTitle(this, Globalisation.Resource.generic_back);
            ListViewHeader = new ListViewHeaderConfig();

            // Built before InitializeComponent so the list has items from the start, though
            // RefreshLabels rebuilds the collection a few lines later.
            MenuItems = new Master_listview_Item_Collection()
            {
                new Master_ListView_Item(true)
                {
                    Primary_Text = Globalisation.Resource.ScreenTitle_About_Settings,
                    IconSource_1 = "Composite_Setting.png",
                    TargetType = typeof(About_Settings),
                    HasNavigation = true
                },
            };

            //only add if there are some manuals to display
            if (App.UserMans.Count != 0)
            {
                MenuItems.Add(new Master_ListView_Item(true)
                    {
                        Primary_Text = Globalisation.Resource.ScreenTitle_Support,
                        IconSource_1 = "WorldWideWeb.png",
                        TargetType = typeof(About_UserMan),
                        HasNavigation = true
                    });
            }
            // Must run before the styling below, because Label_Version, Label_ProductDetails and
            // toolBarButton_LegalInfo are assigned by it.
            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            Label_Version.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Version.FontSize = 18;

            Label_ProductDetails.TextColor = App.CompanyColour.LightOnDark.Text;
            Label_ProductDetails.FontSize = 18;

            toolBarButton_LegalInfo.IconImageSource = "info.png";

            RefreshLabels();
        }

        private void RefreshLabels()
        {
            // Clearing ItemsSource first makes the ListView rebind to the newly created collection
            // assigned at the end of this block.
            SettingsOptionList.ItemsSource = null;

            MenuItems = new Master_listview_Item_Collection()
            {
                new Master_ListView_Item(true)
                {
                    Primary_Text = Globalisation.Resource.ScreenTitle_About_Settings,
                    IconSource_1 = "Composite_Setting.png",
                    TargetType = typeof(About_Settings),
                    HasNavigation = true
                },
            };

            //only add if there are some manuals to display
            if (App.UserMans.Count != 0)
            {
                MenuItems.Add(new Master_ListView_Item(true)
                    {
                        Primary_Text = Globalisation.Resource.ScreenTitle_Support,
                        IconSource_1 = "WorldWideWeb.png",
                        TargetType = typeof(About_UserMan),
                        HasNavigation = true
                    });
            }

            SettingsOptionList.ItemsSource = MenuItems;

            var versionHelper = new VersionHelper();

            Title = Globalisation.Resource.ScreenAbout_Title.ToUpper();

            Label_Version.Text = Globalisation.Resource.About_Version;

            Label_ProductDetails.Text = $"<html><body>" +
                $"{ Globalisation.BrandingStrings.AppName_HTML }: { versionHelper.version }<br />" +
                String.Format(Globalisation.Resource.About_CopyRightInfo, Globalisation.BrandingStrings.CompanyName) +
                $"</body></html>";
        }

        private async void ToolBarButton_LegalInfo_Clicked(object sender, EventArgs e)
        {
            var actions = new List<string>()
            {
                Globalisation.Resource.AboutScreen_EndUserAgreement,
                Globalisation.Resource.InstalledPlugins_Title
            };

            // Returns the text of the chosen button, or the cancel text, so the branches below
            // match on the localised strings themselves.
            var action = await DisplayActionSheet(
                $"{ Globalisation.Resource.ScreenAbout_Title.ToUpper() }",
                $"{ Globalisation.Resource.Generic_CancelString }"
                , null
                , actions.ToArray());

            if (action == Globalisation.Resource.AboutScreen_EndUserAgreement)
            {
                Assembly AppBranding = typeof(Branding).GetTypeInfo().Assembly;

                // Takes the first embedded resource whose name contains the agreement file name.
                // If none matches, the handler returns without navigating.
                var resourceName = AppBranding.GetManifestResourceNames().FirstOrDefault(r => r.Contains("OptiToolsAgreement.html"));

                if (resourceName == null)
                    return;

                // Stays empty if the stream is null, and the page then shows an empty string.
                var eulaData = new Byte[0];

                using (var stream = AppBranding.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        long length = stream.Length;
                        var bytes = new byte[length];
                        // Reads in a single call, with the stream length cast to int as the count.
                        stream.Read(bytes, 0, (int)length);
                        eulaData = bytes;
                    }
                }

                // convert to text
                string eula = System.Text.Encoding.UTF8.GetString(eulaData, 0, eulaData.Length);

                await Navigation.PushAsync(new HtmlLabelPage(Globalisation.Resource.AboutScreen_EndUserAgreement, eula, null, false));
            }
            else if (action == Globalisation.Resource.InstalledPlugins_Title)
            {
                await Navigation.PushAsync(new About_Plugins());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RefreshLabels();

            // Only brandings that support extra features send the embedded-mode request, which is
            // passed this page.
            if (!App.BrandingData.SupportsExtraFeatures)
                return;

            var req = new ExtraFeatures();
            req.GenerateRequestForExtraFeature(ExtraFeaturesEnum.EmbeddedMode, this);
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Blocks a second selection while a navigation is still awaited. Clearing SelectedItem
            // also raises this event with a null item, and the lock turns those re-entries away
            // too.
            if (lockInputs)
                return;
            lockInputs = true;
            ((ListView)sender).SelectedItem = null;

            // A null or non-menu selection skips navigation but still resets the selection and the
            // lock.
            Master_ListView_Item item = e.SelectedItem as Master_ListView_Item;

            if (item != null)
            {
                if (item.TargetType == typeof(About_Settings))
                {
                    await Navigation.PushAsync(new About_Settings());
                }
                else if (item.TargetType == typeof(About_UserMan))
                {
                    await Navigation.PushAsync(new About_UserMan());
                }
            }
            ((ListView)sender).SelectedItem = null;
            // Released only after PushAsync completes, so rapid taps cannot push duplicate pages.
            lockInputs = false;
        }
    }

}
