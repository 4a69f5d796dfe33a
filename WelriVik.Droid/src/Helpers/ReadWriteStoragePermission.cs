/*
 * Declares read and write external storage as runtime permissions for the storage-permission
 * interface checked and requested through Xamarin.Essentials.
 */
using Android;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace WelriVik.Droid.Helpers
{
    public class ReadWriteStoragePermission : Xamarin.Essentials.Permissions.BasePlatformPermission, WelriVik.Helpers.IReadWritePermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // A new array is built on every read; the content is fixed, so nothing is cached.
                var permissions = new List<(string androidPermission, bool isRuntime)>();

                permissions.Add((global::Android.Manifest.Permission.ReadExternalStorage, true));
                permissions.Add((global::Android.Manifest.Permission.WriteExternalStorage, true));

                return permissions.ToArray();
            }
        }
    }
}
