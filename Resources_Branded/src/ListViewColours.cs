/*
 * Holds list view colours: a transparent style and a light grey background style, both with black
 * text, plus fixed accent colours for item states and borders.
 */
using BrandingBaseTypes;
using Xamarin.Forms;


namespace WelriVik
{
    public class ListViewColours
    {
        public ListViewColours()
        {
            Light = new ListViewColours_Style()
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.FromRgb(0,0,0),
            };

            Dark = new ListViewColours_Style()
            {
                BackgroundColor = Color.FromHex("e2e2e2"),
                TextColor = Color.FromRgb(0, 0, 0),
            };
        }

       /// <summary>
       /// Read-only, so both styles are fixed once the constructor has run.
       /// </summary>
       public ListViewColours_Style Light { get; }
       public ListViewColours_Style Dark { get; }

        public Color NotDefault {
            get { return Color.Blue; }
        }

        public Color NotUserDefault
        {
            get { return Color.Purple; }
        }

        public Color Highlighted
        {
            get { return Color.FromRgb(113, 184, 255); }
        }

        public Color BorderColor
        {
            // Same RGB as the grey-blue in CompanyColours, but written out separately, so a
            // palette change there does not reach this border.
            get { return Color.FromRgb(67, 70, 119); }
        }


    }
}
