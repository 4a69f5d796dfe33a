/*
 * Declares two enums: what parameters are compared with, and the requests and states of an
 * OptistickSmartRemoteUnLock exchange.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using WelriVik.optibus;
using PointF = System.Drawing.PointF;
using System.Linq.Expressions;
using Xamarin.Forms.Internals;

namespace WelriVik
{
    namespace Screens
    {
        public enum CompareParametersWith
        {
            Nothing,
            DDF,
            User
        }

    }

    namespace optibus
    {
        public enum OptistickSmartRemoteUnLock
        {
            GetCurrentStatus,
            UnLock,
            ReLock,
            IsLocked,
            IsUnlocked
        }
    }
}
