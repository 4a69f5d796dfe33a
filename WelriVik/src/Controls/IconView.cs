using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// An image icon with a tint colour (Foreground). No renderer in this tree applies the tint,
    /// so it shows as the plain image.
    /// </summary>
    public class IconView : Image
    {
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create(
            "Foreground", typeof(Color), typeof(IconView), Color.Default);

        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
    }
}
