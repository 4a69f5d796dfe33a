/*
 * Intro page with two modes, chosen by whether a layout is passed in. With no layout, it shows an
 * entering-app message and pushes the main menu modally on its first appearance. With a layout, it
 * places that layout in introPageStack and turns the label into a skip control. Tapping the label
 * disables it, shows the entering-app text and pushes the main menu after a short timer.
 * OnAppearing re-enables the label, so the user can skip again after coming back.
 */
using System;

using WelriVik.Screens;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage_00_Template : ContentPage
    {
        RelativeLayout PageContent;
        /// <summary>
        /// Set on the first appearance in no-layout mode, so later appearances of this page do not
        /// push another menu.
        /// </summary>
        bool NextScreenCalled;

        public IntroPage_00_Template(RelativeLayout pageContent = null)
        {
            NextScreenCalled = false;
            PageContent = pageContent;

            InitializeComponent();

            this.BackgroundColor = Color.Transparent;

            if (PageContent == null)
            {
                // Indicate when the screen will change.
                Label_SkipIntro.Text = Globalisation.Resource.DetectSelectAnOptistick;
                Label_SkipIntro.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
                this.Label_SkipIntro.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Label_SkipIntro.HorizontalTextAlignment = TextAlignment.Center;

                Label_SkipIntro.Text = "<html><body><b>" + Globalisation.Resource.Intro_EnteringApp + "</b></body></html>";
            }
            else
            {
                // Give the user the option to skip the screen.
                Label_SkipIntro.Text = Globalisation.Resource.DetectSelectAnOptistick;
                Label_SkipIntro.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
                this.Label_SkipIntro.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Label_SkipIntro.HorizontalTextAlignment = TextAlignment.Center;

                Label_SkipIntro.Text = "<html><body><b>" + Globalisation.Resource.Intro_Skip + "</b></body></html>";

                Label_SkipIntro.GestureRecognizers.Add(new TapGestureRecognizer(SkipIntroButton_Clicked));

                // Build the content screen of this page.
                introPageStack.Children.Add(PageContent, Constraint.RelativeToParent((parent) =>
                {
                    // Only an x constraint is given, which pins the content to the left edge of
                    // introPageStack and leaves its y position and size unconstrained.
                    return (0);
                }));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (PageContent == null)
            {
                if (!NextScreenCalled)
                {
                    // Open the menu.
                    this.Navigation.PushModalAsync(new NavigationPage(new MainMenu()) { BarBackgroundColor = App.CompanyColour.LightOnDark.Text, BarTextColor = App.CompanyColour.LightOnDark.BackGround });
                }

                NextScreenCalled = true;
            }
            else
            {
                Label_SkipIntro.Text = "<html><body><b>" + Globalisation.Resource.Intro_Skip + "</b></body></html>";
                // Undoes the disabled state and text left by SkipIntroButton_Clicked, so the skip
                // tap works again on return.
                Label_SkipIntro.IsEnabled = true;
            }
        }

        private void SkipIntroButton_Clicked(View arg1, object arg2)
        {
            // Disabled before the delay so the tap is not acted on again while the push is
            // pending.
            Label_SkipIntro.IsEnabled = false;
            Label_SkipIntro.Text = "<html><body><b>" + Globalisation.Resource.Intro_EnteringApp + "</b></body></html>";

            // Give the label change a chance to render before opening next window.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                // Open the menu.
                this.Navigation.PushAsync(new NavigationPage(new MainMenu()) { BarBackgroundColor = App.CompanyColour.LightOnDark.Text, BarTextColor = App.CompanyColour.LightOnDark.BackGround });

                // Returning false stops the timer after one run, so the menu is pushed once per
                // tap.
                return false;
            });
        }
    }
}
