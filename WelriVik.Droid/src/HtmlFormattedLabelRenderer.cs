/*
 * Shows an HtmlFormattedLabel's text as HTML on Android. Each time the element is attached or one
 * of its properties changes, the trimmed text is parsed with Html.FromHtml and set as spannable
 * text on the native TextView.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using System.ComponentModel;
using WelriVik;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HtmlFormattedLabel), typeof(WelriVik.Droid.HtmlFormattedLabelRenderer))]
namespace WelriVik.Droid
{
    public class HtmlFormattedLabelRenderer : LabelRenderer
    {
        public HtmlFormattedLabelRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Exceptions from RenderHTML are caught, so a bad cast or a parse failure does not
            // leave the renderer.
            try
            {
                RenderHTML();
            }
            catch
            {
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            try
            {
                RenderHTML();
            }
            catch
            {
            }
        }

        private void RenderHTML()
        {
            var formattedLabel = (HtmlFormattedLabel)Element;
            // A null element or null text leaves the control as the base renderer set it.
            if (formattedLabel?.Text == null) return;
            var text = formattedLabel.Text.Trim();
            // From N onward the FromHtml overload that takes a mode is used, with ModeLegacy;
            // older versions use the single-argument overload.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                Control.SetText(Html.FromHtml(text, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
            }
            else//android version below 24
            {
                Control.SetText(Html.FromHtml(text), TextView.BufferType.Spannable);
            }
            //https://blog.xamarin.com/fixing-font-scaling-issues-with-custom-fonts-in-app-for-android-and-ios/
            Control.SetElegantTextHeight(false);

        }

    }
}
