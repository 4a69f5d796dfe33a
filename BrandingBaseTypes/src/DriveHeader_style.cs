/*
 * Holds the colours of a drive header: background, text, border and three separate shades for
 * showing signal strength.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class DriveHeader_Style
    {
        public Color BackGround { get; set; }
        public Color TextColor { get; set; }
        public Color SignalStrength_vivid { get; set; }
        public Color SignalStrength_subtle { get; set; }
        public Color SignalStrength_Poor { get; set; }

        public Color Border { get; set;}
    }
}
