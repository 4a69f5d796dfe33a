/*
 * Renders a HtmlFormattedLabel on Android. The standard label renderer sets up the native TextView
 * first, then its text is replaced with a spannable parsed from the label's Text as HTML. This
 * replacement runs when the element is attached and again after each property change.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using WelriVik;
using WelriVik.Droid;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text;


[assembly: ExportRenderer(typeof(HtmlFormattedLabel), typeof(HtmlFormattedLabelRenderer))]
namespace WelriVik.Droid
{
    public class HtmlFormattedLabelRenderer : LabelRenderer
    {

        public HtmlFormattedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        { 
            base.OnSizeChanged(w, h, oldw, oldh);
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            RenderHTML();
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base must run first because it can reset the TextView text; the HTML form is
            // then applied on top. A null Text leaves whatever the base set.
            base.OnElementPropertyChanged(sender, e);
            RenderHTML();
        }

        void RenderHTML()
        {
            var formattedLabel = (HtmlFormattedLabel)Element;
            if (formattedLabel == null)
                return;
            if (formattedLabel.Text == null)
                return;

            var htmlText = formattedLabel.Text.ToString().Trim();
            Control.SetText(Html.FromHtml(htmlText), TextView.BufferType.Spannable);

            Control.SetElegantTextHeight(false);
        }
    }
}
