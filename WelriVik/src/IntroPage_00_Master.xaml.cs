/*
 * Chooses the single carousel child shown at startup. The disclaimer page appears when the stored
 * app version differs from the current one or the terms are not yet accepted; otherwise the intro
 * template page appears.
 */
using WelriVik.Helpers;
using WelriVik.Screens;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage_00_Master : CarouselPage
    {
        public IntroPage_00_Master()
        {
            InitializeComponent();

            var version = new VersionHelper();

            if (Settings.AppVersion != version.version || !Settings.AcceptedTerms)
            {
                Children.Add(new DisclaimerPage());
            }
            else
            {
                Children.Add(new IntroPage_00_Template());
            }
        }
    }
}
