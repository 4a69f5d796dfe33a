/*
 * Groups the general company colours for backgrounds, three text shades, activity indicators and
 * buttons into one settable object that callers fill in.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class CompanyColour_Style
    {
        /// <summary>
        /// Initialises all seven colours, one per property, to the same default-constructed Color
        /// value before any caller assigns them.
        /// </summary>
        public CompanyColour_Style()
        {
            BackGround = new Color();
            Text = new Color();
            TextVivid = new Color();
            TextSubtle = new Color();
            ActivityIndicator = new Color();
            ButtonColor = new Color();
            ButtonTextColor = new Color();

        }
        public Color BackGround { get; set; }
        public Color Text { get; set; }
        public Color TextVivid { get; set; }
        public Color TextSubtle { get; set; }
        public Color ActivityIndicator { get; set; }
        public Color ButtonColor { get; set; }
        public Color ButtonTextColor { get; set; }
    }
}
