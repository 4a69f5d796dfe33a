/*
 * Background and text colour for the main menu header.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class MainMenuHeader_Style
    {
        public Color BackGroundColor { get; set; }
        public Color TextColour { get; set; }
    }
}
