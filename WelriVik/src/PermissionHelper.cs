/*
 * Checks and requests runtime permissions for storage and location, and shows alerts on the given
 * page when the user refuses. GetPermissionAll is the entry point: it reads both statuses through
 * CheckStatuses and warns once if either is missing. It then requests both together, or falls back
 * to the single check for the one still missing. On iOS, GetPermissionAll and both single checks
 * return true at once, and any exception inside them becomes false.
 */
using System;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using System.Collections.Generic;

namespace WelriVik
{
    class PermissionHelper
    {
        /// <summary>
        /// A null page makes any alert call throw, which the surrounding catch turns into false.
        /// </summary>
        Page CurrentPage;
        public PermissionHelper(Page currentPage)
        {
            CurrentPage = currentPage;
        }

        private async Task<bool> CheckPermissionLocation()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return true;
            }

            try
            {
                var locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                if (locationStatus != PermissionStatus.Granted)
                {
                    var p = new List<Permission>();
                    p.Add(Permission.Location);

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(p.ToArray());

                    // If the request result lacks Location, the status from the first check is
                    // kept.
                    if (results.ContainsKey(Permission.Location))
                        locationStatus = results[Permission.Location];
                }
                switch (locationStatus)
                {
                    case PermissionStatus.Granted:
                        break;
                    // Unknown returns false without an alert, while Denied and other non-granted
                    // states show the permission message first.
                    case PermissionStatus.Unknown:
                        return false;
                    default:
                        await CurrentPage.DisplayAlert(Resource.Generic_ErrorString
                            , string.Format(Resource.generic_PermissionRequired, Permission.Location), Resource.Generic_OkString);
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }


        private async Task<bool> CheckPermissionStorage()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return true;
            }

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });

                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await CurrentPage.DisplayAlert(Resource.Generic_ErrorString
                        , string.Format(Resource.generic_PermissionRequired, Permission.Storage), Resource.Generic_OkString);
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public async Task<Boolean> GetPermissionAll()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return true;
            }
            try
            {
                var (isStorageAllowed, isBleAllowed) = await CheckStatuses();

                if (isStorageAllowed && isBleAllowed)
                {
                    return true;
                }

                // This warning appears before any request, so a user missing one permission can
                // see it followed by a second alert from the single check.
                await CurrentPage.DisplayAlert(Resource.Generic_Warning, Resource.PermissionInformation, Resource.Generic_OkString);

                if (!isStorageAllowed && !isBleAllowed)
                {
                    // When both are missing, one combined request asks for storage and location,
                    // and a result missing a key leaves that flag false.
                    var p = new[] { Permission.Storage, Permission.Location };

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(p);

                    if (results.ContainsKey(Permission.Storage))
                        isStorageAllowed = results[Permission.Storage] == PermissionStatus.Granted;

                    if (results.ContainsKey(Permission.Location))
                        isBleAllowed = results[Permission.Location] == PermissionStatus.Granted;

                    return isStorageAllowed && isBleAllowed;
                }
                else if (!isStorageAllowed)
                {
                    // Only storage is missing here, so just that permission is checked and
                    // requested again.
                    return await CheckPermissionStorage();
                }
                else if (!isBleAllowed)
                {
                    // isBleAllowed tracks the Location permission, so a missing Bluetooth flag is
                    // resolved through the location check.
                    return await CheckPermissionLocation();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }

        public async Task<Tuple<Boolean, Boolean>> CheckStatuses()
        {
            // Starts as Granted so that on platforms other than Android only storage decides the
            // result.
            PermissionStatus locationStatus = PermissionStatus.Granted;

            var temp = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            bool isStorageOk = temp == PermissionStatus.Granted;

            if (Device.RuntimePlatform == Device.Android)
            {
                // Location is checked only on Android; no request is made here, and exceptions are
                // not caught in this method.
                temp = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                locationStatus = temp;
            }
            var isBleOk = locationStatus == PermissionStatus.Granted;

            return new Tuple<bool, bool>(isStorageOk, isBleOk);
        }
    }
}
