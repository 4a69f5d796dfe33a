/*
 * Builds the brand's colour palette as a set of style objects, one per screen area, all filled in
 * the constructor. A single dark grey-blue value is created first and reused as the text, border,
 * header and button colour across the styles, so those elements stay in step. The two general
 * styles are mirror images: one puts light text on the dark background, the other puts dark text
 * on a near-white background, with button fill and button text swapped between them.
 */
using BrandingBaseTypes;
using Xamarin.Forms;

namespace WelriVik
{
    public class CompanyColours
    {

        public CompanyColours()
        {

            // Changing these three RGB components recolours every style that uses this local, but
            // not the literal copy of the same values in ListViewColours.
            var grey_DarkBlueColour = Color.FromRgb(67, 70, 119);


            LightOnDark = new CompanyColour_Style()
            {
                BackGround = grey_DarkBlueColour,
                Text = Color.FromRgb(248, 248, 255),
                TextVivid = Color.FromRgb(82, 200, 225),
                TextSubtle = Color.FromRgb(183, 190, 226),
                ActivityIndicator= Color.FromRgb(248, 248, 255),
                ButtonColor= Color.FromHex("#f6f6f6"),
                ButtonTextColor= grey_DarkBlueColour,
            };

            DarkOnLight = new CompanyColour_Style()
            {
                BackGround = Color.FromRgb(248, 248, 255),
                Text = grey_DarkBlueColour,
                TextVivid = Color.FromRgb(82, 200, 225),
                TextSubtle = Color.FromRgb(155, 161, 197),
                ActivityIndicator = Color.FromRgb(248, 248, 255),
                ButtonColor= grey_DarkBlueColour,
                ButtonTextColor= Color.FromHex("#f6f6f6"),
            };

            DriveHeaderColors = new DriveHeader_Style()
            {
                BackGround = Color.FromRgb(248, 248, 255),
                TextColor = grey_DarkBlueColour,
                Border = grey_DarkBlueColour,
                SignalStrength_vivid = Color.FromRgb(82, 200, 225),
                SignalStrength_subtle = Color.FromRgb(183, 190, 226),
                SignalStrength_Poor = Color.Red,
            };

            // Eight-digit hex strings are read as alpha, red, green and blue, so the leading FF
            // makes these colours fully opaque.
            DriveMonitorAndControlColours = new DriveMonitorAndControl_style()
            {
                ActualProgressAndHeader = Color.Blue,
                PeakProgressAndHeader = Color.FromRgb(82, 200, 225),
                StartButton = Color.FromHex("#FF00b001"),
                StopButton = Color.FromHex("#FFff0000"),
                DisabledButtons = Color.FromHex("#FFe5e5e5"),
                GaugeHeaders = grey_DarkBlueColour,
                ReverseButton = Color.Blue,
            };

            AppTheme = new AppTheme_Style()
            {
                BackGroundColor = Color.FromRgb(248, 248, 255),
                BarBackGroundColor = Color.FromRgb(248, 248, 255),
                BarTextColor = grey_DarkBlueColour,
            };

            MainMenuStyle = new MainMenuHeader_Style()
            {
                BackGroundColor = Color.FromRgb(248, 248, 255),
                TextColour = grey_DarkBlueColour,
            };
                

        }


        public MainMenuHeader_Style MainMenuStyle { get; set; }

        /// <summary>
        /// Unlike its siblings, this property has no setter, so the theme can only be assigned in
        /// the constructor.
        /// </summary>
        public AppTheme_Style AppTheme { get; }
        public CompanyColour_Style LightOnDark { get; set; }
        public CompanyColour_Style DarkOnLight { get; set; }
        public DriveHeader_Style DriveHeaderColors { get; set; }
        public DriveMonitorAndControl_style DriveMonitorAndControlColours { get; set; }


    }
}
