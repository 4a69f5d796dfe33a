/*
 * Plain holder of the app-wide page background and navigation bar colours.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class AppTheme_Style
    {
        public Color BackGroundColor { get; set; }
        public Color BarBackGroundColor { get; set; }
        public Color BarTextColor { get; set; }
    }
}
