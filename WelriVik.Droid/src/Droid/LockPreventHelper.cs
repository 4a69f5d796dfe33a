/*
 * Keeps the screen on or lets it lock by setting or clearing the KeepScreenOn flag on the main
 * activity's window, and returns the requested state rather than reading the flag back.
 */
using Xamarin.Forms;

using Plugin.CurrentActivity;
using WelriVik;
using WelriVik.Globalisation;
using WelriVik.Droid;

using Android.App;
using Android.Provider;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Android.Database;
using Android.Webkit;
using Java.IO;
using Java.Lang;
using Java.Net;



namespace WelriVik.Droid
{
    public class LockPreventHelper : ILockPreventHelper
    {
        public bool PreventLock(bool PreventLock)
        {
            // MainActivity.Instance must already be set when this is called.
            Window window = MainActivity.Instance.Window;

            if (PreventLock == true)
                window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            else
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);

            return PreventLock;
        }
    }

}
