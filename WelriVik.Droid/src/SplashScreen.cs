/*
 * Launcher activity, drawn with the splash theme, that opens MainActivity and then finishes.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace WelriVik.Droid
{
    [Activity(Label = "OptiTools",
        MainLauncher = true, 
        NoHistory = true, 
        Theme = "@style/Theme.Splash",
        ResizeableActivity = false)] 
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Intent loginIntent = new Intent(this, typeof(MainActivity));
            // ClearTop with SingleTop reuses a running MainActivity instead of stacking a second
            // copy.
            loginIntent.AddFlags(ActivityFlags.ClearTop);
            loginIntent.AddFlags(ActivityFlags.SingleTop);
            StartActivity(loginIntent);
            // Closes the splash screen so Back cannot return to it.
            Finish();
        }

    }
}
