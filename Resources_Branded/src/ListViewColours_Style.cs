using Xamarin.Forms;


namespace WelriVik
{
    // Background and text colours for the rows of a ListView
    public class ListViewColours_Style
    {
        public ListViewColours_Style()
        {
            // new Color() is all-zero transparent black, not Color.Default, so rows look blank
            // until set.
            BackgroundColor = new Color();
            TextColor = new Color();
        }

        public Color BackgroundColor
        {
            get;
            set;
        }

        public Color TextColor
        {
            get;
            set;
        }

    }
}
