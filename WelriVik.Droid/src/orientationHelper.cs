/*
 * Lets shared code fix or free the screen orientation through the Xamarin.Forms dependency service
 * by setting RequestedOrientation on MainActivity.Instance, which is only set once
 * MainActivity.OnCreate has run.
 */
using Android.Content.PM;
using WelriVik.Droid;
using WelriVik.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.orientationHelper))]

namespace WelriVik.Droid
{
    class orientationHelper : Iorientation
    {
        public void ForceLandscape()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Portrait;
        }
        public void SetOrientionFree()
        {
            // FullSensor follows the sensor into all four orientations, including upside down.
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.FullSensor;
        }
    }
}
