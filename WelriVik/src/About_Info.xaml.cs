/*
 * Shows an About page with two tappable rows: one opens the installed-plugins page, the other
 * loads an HTML agreement embedded in the assembly and shows it on an HTML page. Each time the
 * page appears, both rows get fresh binding contexts and the shared tap recognizer is attached to
 * them again. A lock flag lets only one tap through per appearance.
 */
using System;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Text;
using Xamarin.Forms;
using WelriVik.Globalisation;

namespace WelriVik
{
    public partial class About_Info : ContentPage
    {
        /// <summary>
        /// Set when a tap is accepted and cleared in OnAppearing, so further taps during navigation
        /// are ignored. Inside the handler it is only cleared again when a row's target type
        /// matches neither known page.
        /// </summary>
        bool lockInputs = false;
        /// <summary>
        /// One recognizer serves both rows; the handler tells them apart by the tapped frame's
        /// binding context.
        /// </summary>
        private TapGestureRecognizer tapGesture = new TapGestureRecognizer();

        public About_Info()
        {
            NavigationPage.SetBackButtonTitle(this, WelriVik.Globalisation.Resource.generic_back);

            InitializeComponent();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = WelriVik.Globalisation.Resource.ScreenAbout_Title.ToUpper();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            lockInputs = false;

            // Clearing before the recognizer is added again below keeps each row at a single
            // recognizer across repeated appearances.
            ApplicationAgreement_Select.GestureRecognizers.Clear();
            // TargetType acts only as a marker that OnOptionSelected compares against; neither
            // type is created from it here.
            ApplicationAgreement_Select.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = $"<html><body>{WelriVik.Globalisation.Resource.AboutScreen_EndUserAgreement}</body></html>",
                TargetType   = typeof(Agreement),
                IconSource_1 = null,
                IconSource_2 = null,
                IconSource_3 = null
            };

            Packages_Select.GestureRecognizers.Clear();
            Packages_Select.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = $"<html><body>{WelriVik.Globalisation.Resource.InstalledPlugins_Title}</body></html>",
                TargetType   = typeof(About_Plugins),
                IconSource_1 = null,
                IconSource_2 = null,
                IconSource_3 = null
            };

            tapGesture.Tapped += OnOptionSelected;
            ApplicationAgreement_Select.GestureRecognizers.Add(tapGesture);
            Packages_Select.GestureRecognizers.Add(tapGesture);
        }


        private async void OnOptionSelected(object sender, EventArgs e)
        {
            if (lockInputs == false)
            {
                lockInputs = true;
                // If the sender is not a Master_ListView_Item_Frame, or its context has another
                // type, item is null and nothing happens.
                Master_ListView_Item item = (sender as Master_ListView_Item_Frame)?.BindingContext as Master_ListView_Item;

                if (item != null)
                {
                    if (item.TargetType == typeof(About_Plugins))
                    {
                        await Navigation.PushAsync(new About_Plugins());
                    }
                    else if ( item.TargetType == typeof(Agreement))
                    {// check branding
                        // The search covers the assembly that defines Branding. It matches by
                        // substring because manifest names carry a namespace prefix, and the first
                        // match is used.
                        Assembly _assembly = typeof(Branding).GetTypeInfo().Assembly;
                        var title = _assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains(@"OptiToolsAgreement.html"));
                        if (title != null)
                        {
                            Stream stream = _assembly.GetManifestResourceStream(title);
                            byte[] _byte;
                            using (stream)
                            {
                                long length = stream.Length;
                                byte[] buffer = new byte[length];
                                stream.Read(buffer, 0, (int)length);
                                _byte = buffer;


                            }

                            // The whole resource is decoded as UTF-8 into the HTML text handed to
                            // the page.
                            string text = Encoding.UTF8.GetString(_byte, 0, _byte.Length);


                            await Navigation.PushAsync(new HtmlLabelPage(WelriVik.Globalisation.Resource.AboutScreen_EndUserAgreement, text, null ,false));
                        }

                    }
                    else
                        lockInputs = false;
                }
            }
        }


        #region XAML Class-Link Variables

        /// <summary>
        /// An empty nested type used only as the TargetType marker for the agreement row.
        /// </summary>
        class Agreement
        {
            public Agreement()
            { }
        }

        #endregion XAML Class-Link Variables

    }
}
