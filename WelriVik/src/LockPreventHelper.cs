/*
 * Passes lock-prevention requests to the platform implementation from DependencyService and
 * returns its result unchanged.
 */
using Xamarin.Forms;

namespace WelriVik
{
    public class LockPreventHelper : ILockPreventHelper
    {
        private readonly ILockPreventHelper LockHelper = DependencyService.Get<ILockPreventHelper>();
        public bool PreventLock(bool PreventLock)
        {
            return LockHelper.PreventLock(PreventLock);
        }
    }
}
