/*
 * Builds one row of a plugin list, whose three labels take their text by binding to property names
 * on the row's binding context and share one text colour over the grid's background.
 */
using Xamarin.Forms;

namespace WelriVik.Screens
{
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class About_Plugins_listviewItem : Xamarin.Forms.Grid
    {
        public About_Plugins_listviewItem()
        {
            // This must run first, because it creates the named labels that the following lines
            // configure.
            this.InitializeComponent();
			PluginName.SetBinding(Xamarin.Forms.Label.TextProperty, "PluginVersion");
			PluginName.BackgroundColor = Xamarin.Forms.Color.Transparent;
			PluginName.TextColor = WelriVik.App.CompanyColour.DarkOnLight.Text;
			PluginAuthorText.SetBinding(Xamarin.Forms.Label.TextProperty, "AuthorText");
			PluginAuthorText.BackgroundColor = Xamarin.Forms.Color.Transparent;
			PluginAuthorText.TextColor = WelriVik.App.CompanyColour.DarkOnLight.Text;
			PluginAuthor.SetBinding(Xamarin.Forms.Label.TextProperty, "Author");
			PluginAuthor.BackgroundColor = Xamarin.Forms.Color.Transparent;
			PluginAuthor.TextColor = WelriVik.App.CompanyColour.DarkOnLight.Text;
			// The labels are transparent, so this colour is the background shown behind all three
			// texts.
			this.BackgroundColor = WelriVik.App.CompanyColour.DarkOnLight.BackGround;
        }
    }
}
