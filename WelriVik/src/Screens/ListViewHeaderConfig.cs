/*
 * Supplies header text and colours for a list view, with each getter reading the app-wide colour
 * scheme or localized resource on every access, so nothing is cached.
 */
using Xamarin.Forms;
using WelriVik.Globalisation;

namespace WelriVik.Screens
{
    public class ListViewHeaderConfig 
    {
        public Color textColor
        {
            get
            {
                return App.CompanyColour.LightOnDark.Text;
            }
        }

        public Color backgroundColor
        {
            get
            {
                return App.CompanyColour.LightOnDark.BackGround;
            }
        }

        public string text
        {
            get
            {
                return Resource.InstalledPlugins_Header;
            }
        }
    }
}
