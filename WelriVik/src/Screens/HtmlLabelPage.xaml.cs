using System;
using WelriVik.Globalisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    /// <summary>
    /// Shows a text in simple HTML (the agreement, release notes) or, when there is no text, a link
    /// (a licence or copyright page) that a tap opens in the phone's browser.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HtmlLabelPage : ContentPage
    {
        public HtmlLabelPage(string title, string html) : this(title, html, null, false)
        {
        }

        /// <param name="lightOnDark">The page's colours: light text on the dark background, or the reverse.</param>
        public HtmlLabelPage(string title, string html, string url, bool lightOnDark)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);

            InitializeComponent();

            var colours = lightOnDark ? App.CompanyColour.LightOnDark : App.CompanyColour.DarkOnLight;
            BackgroundColor = colours.BackGround;
            HtmlLabel.TextColor = colours.Text;

            Title = title;

            if (html != null)
            {
                HtmlLabel.Text = html;
            }
            else if (!string.IsNullOrEmpty(url))
            {
                HtmlLabel.Text = url;
                HtmlLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () => await Launcher.OpenAsync(new Uri(url)))
                });
            }
        }
    }
}
