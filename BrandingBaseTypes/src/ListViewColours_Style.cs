/*
 * Background and text colours for list views, both set to a default-constructed Color in the
 * constructor.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class ListViewColours_Style
    {
        public ListViewColours_Style()
        {
            BackgroundColor = new Color();
            TextColor = new Color();
        }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
    }
}
