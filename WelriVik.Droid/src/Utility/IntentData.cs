using System;
using Android.Content;

namespace WelriVik.Droid.Utility
{
    /// <summary>
    /// Reads what an intent carries.
    /// </summary>
    public static class IntentData
    {
        /// <summary>
        /// The parcelable extra of that name. An intent without it, or with another type under that
        /// name (an incomplete tag read), throws, so the caller treats it as a failed read.
        /// </summary>
        public static T GetDataFromIntent<T>(Intent intent, string name) where T : Java.Lang.Object
        {
            if (intent.GetParcelableExtra(name) is T data)
                return data;
            throw new ArgumentException("The intent carries no " + typeof(T).Name + " as " + name);
        }
    }
}
