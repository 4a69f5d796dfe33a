using Android.Content;
using Android.Views;
using Android.Widget;
using WelriVik.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelriVik.Droid
{
    /// <summary>
    /// Gives Forms entries a numeric keyboard that accepts a sign and a decimal point.
    /// </summary>
    public class NumericDoneEntry : EntryRenderer
    {
        public NumericDoneEntry(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // Change the keyboard settings
            // Applied after base.OnElementChanged, which supplies the control, and again on every
            // element change.
            Control.InputType = Android.Text.InputTypes.NumberFlagDecimal | Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned;
        }
    }
}
