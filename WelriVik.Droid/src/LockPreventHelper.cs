/*
 * Keeps the screen on or lets it sleep by setting or clearing KeepScreenOn on MainActivity's
 * window, and returns the flag it was given.
 */
using Android.Views;
using WelriVik.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(WelriVik.Droid.LockPreventHelper))]

namespace WelriVik.Droid
{
    public class LockPreventHelper : ILockPreventHelper
    {
        public bool PreventLock(bool PreventLock)
        {

            // MainActivity.Instance must be non-null before this is called.
            Window window = MainActivity.Instance.Window;
            if (PreventLock)
            {

                window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
            return PreventLock;
        }
    }
}
