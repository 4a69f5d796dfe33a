// Stand-in for Xamarin.Essentials (replaces the served package, whose .NET build lacks the Android members that
// the Android head overrides and throws on every platform call). Only the members the built code calls:
// Platform (Android start-up hooks), Permissions, AppInfo, Launcher, Share, FileSystem, Vibration.
// What a phone hands to another app is written to the outbox under the data folder and printed (PhoneStorage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StandIns;

namespace Xamarin.Essentials
{
    /// <summary>The Android start-up hooks that MainActivity calls.</summary>
    public static class Platform
    {
        /// <summary>
        /// Called with the activity and its bundle. The stand-in needs neither: its services work from the data
        /// folder and the Forms page dialogs.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>
        /// Android reports the answer to a permission request here. The stand-in asks the user itself (see
        /// BasePlatformPermission.RequestAsync), so no request is waiting for this.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    /// <summary>Caught by the app; the stand-in never raises it, as every permission can be asked for.</summary>
    public class PermissionException : UnauthorizedAccessException
    {
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePlatformPermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePlatformPermission, new()
        {
            return new TPermission().RequestAsync();
        }

        /// <summary>
        /// A permission made of Android permissions. Granted when every runtime one of them is granted. The
        /// grants are kept in the data folder, as Android keeps them across restarts; a request asks the user
        /// through a Forms alert, as Android shows its system dialog.
        /// </summary>
        public class BasePlatformPermission
        {
            static readonly object GrantLock = new object();

            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                Array.Empty<(string, bool)>();

            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(Missing().Count == 0 ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public virtual async Task<PermissionStatus> RequestAsync()
            {
                var missing = Missing();
                if (missing.Count == 0)
                {
                    return PermissionStatus.Granted;
                }

                var page = Xamarin.Forms.Application.Current?.MainPage;
                if (page == null)
                {
                    // Nobody to ask.
                    return PermissionStatus.Denied;
                }

                bool allow = await page.DisplayAlert("Permission",
                    "Allow the app to use " + string.Join(", ", missing) + "?", "Allow", "Deny");
                if (!allow)
                {
                    return PermissionStatus.Denied;
                }

                lock (GrantLock)
                {
                    var granted = Granted();
                    granted.UnionWith(missing);
                    File.WriteAllLines(GrantFile, granted.OrderBy(p => p, StringComparer.Ordinal));
                }
                return PermissionStatus.Granted;
            }

            static string GrantFile => Path.Combine(PhoneStorage.Folder("shared_prefs"), "granted-permissions.txt");

            static HashSet<string> Granted()
            {
                lock (GrantLock)
                {
                    return File.Exists(GrantFile)
                        ? new HashSet<string>(File.ReadAllLines(GrantFile).Where(l => l.Length > 0), StringComparer.Ordinal)
                        : new HashSet<string>(StringComparer.Ordinal);
                }
            }

            /// <summary>The runtime permissions not yet granted (install-time ones are granted with the app).</summary>
            List<string> Missing()
            {
                var granted = Granted();
                return RequiredPermissions.Where(p => p.isRuntime && !granted.Contains(p.androidPermission))
                    .Select(p => p.androidPermission).Distinct().ToList();
            }
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
            {
                ("android.permission.ACCESS_COARSE_LOCATION", true),
                ("android.permission.ACCESS_FINE_LOCATION", true)
            };
        }
    }

    public static class AppInfo
    {
        /// <summary>Opens the system settings page of this app: the stand-in prints that it was opened.</summary>
        public static void ShowSettingsUI()
        {
            Console.WriteLine("settings: the app's system settings page was opened");
        }
    }

    public static class Launcher
    {
        /// <summary>Hands the link to another app: written to the outbox.</summary>
        public static Task OpenAsync(Uri uri)
        {
            PhoneStorage.Deliver("open", new[] { "Open: " + uri }, Array.Empty<string>());
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>Hands the file to another app: the file and its title go to the outbox.</summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            PhoneStorage.Deliver("share", new[] { "Title: " + request.Title, "Content-Type: " + request.File.ContentType },
                new[] { request.File.FullPath });
            return Task.CompletedTask;
        }
    }

    public static class FileSystem
    {
        /// <summary>The app's cache folder, under the data folder.</summary>
        public static string CacheDirectory => PhoneStorage.Folder("cache");
    }

    public static class Vibration
    {
        /// <summary>The stand-in phone "vibrates" by printing it.</summary>
        public static void Vibrate(double duration)
        {
            Console.WriteLine("vibrate: " + duration + " ms");
        }
    }
}
