using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// A Label whose Text is simple HTML (&lt;b&gt;, &lt;i&gt;, &lt;br/&gt;...). The Android
    /// renderer (WelriVik.Droid HtmlFormattedLabelRenderer) draws it as formatted text.
    /// </summary>
    public class HtmlFormattedLabel : Label
    {
    }
}
