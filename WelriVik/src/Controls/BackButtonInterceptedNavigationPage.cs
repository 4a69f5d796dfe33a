using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// The navigation page that holds the main menu and every page pushed from it; the back
    /// button handling of its pages is in MainActivity.OnBackPressed.
    /// </summary>
    public class BackButtonInterceptedNavigationPage : NavigationPage
    {
        public BackButtonInterceptedNavigationPage(Page root) : base(root)
        {
        }
    }
}
