/*
 * Shows a terms page locked to portrait, loads an embedded HTML agreement into a web view, and
 * opens the main menu modally once the terms are accepted. Accepting stores the current version
 * and an accepted flag in Settings. On Android, if both already match, the constructor opens the
 * menu straight away. If no agreement resource is found, or loading it throws, acceptance runs
 * automatically unless the menu was already opened. Declining closes the app.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

using NLog;

using WelriVik.Globalisation;
using WelriVik.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisclaimerPage : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly VersionHelper _version = new VersionHelper();

        public DisclaimerPage()
        {
            var orientation = new OrientationHelper();
            orientation.ForcePortrait();

            // All three must hold, so a new version number makes the user accept again, and other
            // platforms always show the page.
            var skipped = Settings.AcceptedTerms && Settings.AppVersion == _version.version
                && Device.RuntimePlatform == Device.Android;
            // The push is not awaited, so the constructor carries on building this page beneath
            // the modal menu.
            if (skipped)
                    Navigation.PushModalAsync(
                        new BackButtonInterceptedNavigationPage(new MainMenu())
                        {
                            BackgroundColor = App.CompanyColour.AppTheme.BackGroundColor,
                            BarBackgroundColor = App.CompanyColour.AppTheme.BarBackGroundColor,
                            BarTextColor = App.CompanyColour.AppTheme.BarTextColor
                        });

            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            MainStack.IsVisible = true;

            DeclineButton.Text = Resource.Generic_decline;
            AcceptButton.Text = Resource.Generic_accept;
            DeclineButton.Opacity = 1;
            AcceptButton.Opacity = 1;
            DeclineButton.BackgroundColor = Color.White;
            AcceptButton.BackgroundColor = Color.White;

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            var assembly = typeof(Branding).GetTypeInfo().Assembly;
            var resources = assembly.GetManifestResourceNames();
            Logger.Debug("Check if there is an agreement");
            // Contains matches the name whatever namespace prefix it carries, and only the first
            // match is used.
            var agreement = resources.FirstOrDefault(r => r.Contains("OptiToolsAgreement.html"));
            if (agreement != null)
            {
                Logger.Debug("Agreement available");
                try
                {
                    // The empty default means a null stream gives an empty HTML page instead of an
                    // exception.
                    var data = new byte[] { };
                    using (var stream = assembly.GetManifestResourceStream(agreement))
                    {
                        if (stream != null)
                        {
                            var length = stream.Length;
                            // The buffer is sized to the stream's full length, so the whole
                            // resource is decoded as one UTF-8 string.
                            var buffer = new byte[length];
                            stream.Read(buffer, 0, (int)length);
                            data = buffer;
                        }
                    }

                    var html = Encoding.UTF8.GetString(data, 0, data.Length);
                    var source = new HtmlWebViewSource
                    {
                        Html = html
                    };

                    DisclaimerHtml.Source = source;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // The skipped check keeps the main menu from being pushed a second time.
                    if (!skipped)
                        AcceptButton_Clicked(this, EventArgs.Empty);
                }
            }
            else
            {
                Logger.Debug("No agreement needed");
                if (!skipped)
                    AcceptButton_Clicked(this, EventArgs.Empty);
            }
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            Logger.Info("Agreement accepted");
            // These values are what the constructor compares on the next launch to decide whether
            // to skip this page.
            Settings.AppVersion = _version.version;
            Settings.AcceptedTerms = true;
            Navigation.PushModalAsync(new BackButtonInterceptedNavigationPage(new MainMenu())
            {
                BackgroundColor = App.CompanyColour.AppTheme.BackGroundColor,
                BarBackgroundColor = App.CompanyColour.AppTheme.BarBackGroundColor,
                BarTextColor = App.CompanyColour.AppTheme.BarTextColor
            });
        }

        private void DeclineButton_Clicked(object sender, EventArgs e)
        {
            Logger.Warn("Agreement not accepted, App closing");
            var app = new CloseApp();
            app.CloseApplication();
        }
    }
}
