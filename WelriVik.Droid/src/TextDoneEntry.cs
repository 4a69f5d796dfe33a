/*
 * Entry renderer that only passes the Android context to EntryRenderer.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;


namespace WelriVik.Droid
{
    public class TextDoneEntry : EntryRenderer
    {
        public TextDoneEntry(Context context) : base(context)
        {
        }
    }
}
