/*
 * Forwards lock prevention requests to the platform implementation fetched from DependencyService
 * and returns its result.
 */
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    public class LockPreventHelper : ILockPreventHelper
    {

        ILockPreventHelper LockHelper = DependencyService.Get<ILockPreventHelper>();

        public bool PreventLock(bool PreventLock)
        {
            return LockHelper.PreventLock(PreventLock);
        }

    }
}
