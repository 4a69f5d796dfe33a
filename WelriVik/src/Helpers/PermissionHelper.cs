/*
 * Checks and requests the storage and location permissions the app needs, asking on Android only
 * and reporting other platforms as granted. RequestAllNeededPermissionsAsync is the entry point
 * for pages: it reads both statuses, explains the need once, requests each missing permission in
 * turn through CheckAndRequestPermissionAsync, and offers to open the system settings if any stays
 * denied. Location goes through Xamarin.Essentials, while storage goes through a platform
 * IReadWritePermission implementation from DependencyService.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using WelriVik.Globalisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Permissions = Xamarin.Essentials.Permissions;

namespace WelriVik.Helpers
{
    /// <summary>
    ///     Class responsible for checking and requesting necessary permissions to run the app
    /// </summary>
    internal static class PermissionHelper
    {
        /// <summary>
        ///     Async method to check and request the given permission
        /// </summary>
        /// <returns></returns>
        private static async Task<bool> CheckAndRequestPermissionAsync(PermissionRequested permissionRequested)
        {
            // On iOS no check or request happens and the permission is reported as granted.
            if (Device.RuntimePlatform == Device.iOS) return true;
            try
            {
                //check if permission is granted
                //while if is not request the respective permission
                PermissionStatus status;
                // The first step only reads the current status; the request dialog in the second
                // switch is shown only when this status is not Granted.
                switch (permissionRequested)
                {
                    case PermissionRequested.Location:
                        status = await CheckLocationPermissionsAsync();
                        break;
                    case PermissionRequested.Storage:
                        status = await CheckStoragePermissionsAsync();
                        break;
                    default:
                        // An unknown enum value raises here and is caught below, so the method
                        // returns false instead of throwing.
                        throw new ArgumentOutOfRangeException(nameof(permissionRequested), permissionRequested, null);
                }

                if (status == PermissionStatus.Granted) return true;
                switch (permissionRequested)
                {
                    case PermissionRequested.Location:
                        status = await RequestLocationPermissionAsync();
                        break;
                    case PermissionRequested.Storage:
                        status = await RequestStoragePermissionAsync();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(permissionRequested), permissionRequested, null);
                }

                // Any status other than Granted after the request, such as Denied, yields false.
                return status == PermissionStatus.Granted;
            }
            catch (ArgumentOutOfRangeException e)
            {
                // Every caught error is reported to App Center Crashes before falling through to
                // the final false.
                Crashes.TrackError(e);
                Debugger.Break();
            }
            catch (PermissionException e)
            {
                Crashes.TrackError(e);
                Debugger.Break();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Debugger.Break();
            }

            return false;
        }

        #region Request All Needed Permissions

        /// <summary>
        ///     Async method to request All needed Permissions like (Location and Storage) if they are not allowed
        /// </summary>
        /// <param name="currentPage"></param>
        /// <returns></returns>
        internal static async Task<bool> RequestAllNeededPermissionsAsync(Page currentPage)
        {
            // Same iOS shortcut as the per-permission check: no alert or dialog is shown there.
            if (Device.RuntimePlatform == Device.iOS) return true;
            try
            {
                //check permission for each permission 
                //need if any permission was changed to not allowed
                PermissionsStatus status = await CheckAllPermissionsStatus();

                // When both are already granted the method returns without showing any alert.
                if (status.LocationGranted && status.StorageGranted)
                {
                    return true;
                }

                // Shown once before any system prompt, and only when at least one permission is
                // missing.
                await currentPage.DisplayAlert(Resource.Generic_Warning, Resource.PermissionInformation, Resource.Generic_OkString);

                var isStorageAllowed = status.StorageGranted;
                if (!isStorageAllowed)
                {
                    // Storage is requested before location, so the system dialogs appear in that
                    // order.
                    isStorageAllowed = await CheckAndRequestPermissionAsync(PermissionRequested.Storage);
                }
                var isLocationAllowed = status.LocationGranted;
                if (!isLocationAllowed)
                {
                    isLocationAllowed = await CheckAndRequestPermissionAsync(PermissionRequested.Location);
                }

                if (!isStorageAllowed || !isLocationAllowed)
                {
                    // Builds the names of the denied permissions from the enum names: both denied
                    // gives "Storage and Location", one denied gives just that name.
                    var not_allowed = isStorageAllowed ? "" : PermissionRequested.Storage.ToString();
                    if (!string.IsNullOrEmpty(not_allowed) && !isLocationAllowed)
                    {
                        not_allowed += " and ";
                    }
                    not_allowed += isLocationAllowed ? "" : PermissionRequested.Location.ToString();

                    // The Yes button returns true and opens the app's system settings page; No
                    // just closes the alert.
                    var opensettings = await currentPage.DisplayAlert(Resource.Generic_ErrorString, String.Format(Resource.generic_PermissionRequired, not_allowed), Resource.Generic_Yes_string, Resource.Generic_No_string);
                    if (opensettings)
                    {
                        AppInfo.ShowSettingsUI();
                    }
                }
                // ShowSettingsUI returns at once, so changes the user makes in the settings page
                // are not reflected in this result.
                return isStorageAllowed && isLocationAllowed;
            }
            catch (Exception)
            {
                // Any error here, including a failed alert, is reported as false without App
                // Center tracking.
                return false;
            }
        }

        /// <summary>
        ///     Check which permissions are granted
        /// </summary>
        /// <returns></returns>
        public static async Task<PermissionsStatus> CheckAllPermissionsStatus()
        {
            bool isStorageOk, isLocationOk;
            // Only Android reads real statuses; every other platform is reported as fully granted
            // without asking the OS.
            if (Device.RuntimePlatform == Device.Android)
            {
                isStorageOk = await CheckStoragePermissionsAsync() == PermissionStatus.Granted;
                isLocationOk = await CheckLocationPermissionsAsync() == PermissionStatus.Granted;
            }
            else
            {
                isStorageOk = isLocationOk = true;
            }

            return new PermissionsStatus
            {
                LocationGranted = isLocationOk,
                StorageGranted = isStorageOk
            };
        }

        /// <summary>
        ///     Async method to check LocationPermissions
        /// </summary>
        /// <returns></returns>
        private static async Task<PermissionStatus> CheckLocationPermissionsAsync()
        {
            // Checks the when-in-use location level, not background location.
            return await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
        }

        /// <summary>
        ///     Async method to request LocationPermissions
        /// </summary>
        /// <returns></returns>
        private static async Task<PermissionStatus> RequestLocationPermissionAsync()
        {
            return await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        }

        /// <summary>
        ///     Async method to check StoragePermissions
        /// </summary>
        /// <returns></returns>
        private static async Task<PermissionStatus> CheckStoragePermissionsAsync()
        {
            // The storage implementation is resolved from DependencyService on each call rather
            // than cached.
            return await DependencyService.Get<IReadWritePermission>().CheckStatusAsync();
        }

        /// <summary>
        ///     Async method to request StoragePermissions
        /// </summary>
        /// <returns></returns>
        private static async Task<PermissionStatus> RequestStoragePermissionAsync()
        {
            return await DependencyService.Get<IReadWritePermission>().RequestAsync();
        }
        #endregion

        #region "Enum to handle permissions types"

        /// <summary>
        ///     Enum use to request only the specified permissions needed.
        /// </summary>
        private enum PermissionRequested
        {
            Location,
            Storage
        }

        #endregion
    }
}
