/*
 * Works out which Android permissions Bluetooth use needs on the running device, for the
 * Xamarin.Essentials permission check and request calls. Four flags set at construction pick the
 * permissions. RequiredPermissions builds the list on first read and returns the cached array
 * after that. From API 31 (S), each set flag adds its own runtime permission. Below that, legacy
 * Bluetooth and a location permission are always added, and BluetoothAdmin only if scan, connect
 * or advertise is set.
 */
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Essentials;

namespace WelriVik.Droid.Helpers
{
    public class BluetoothPermissions : Xamarin.Essentials.Permissions.BasePlatformPermission, WelriVik.Helpers.IBluetoothPermissions
    {
        readonly bool _scan, _advertise, _connect, _bluetoothLocation;

        /// <summary>
        /// A no-argument call binds here rather than to the all-true optional-parameter
        /// constructor, so by default only scan and connect are asked for; on API 31 that gives
        /// BluetoothScan and BluetoothConnect.
        /// </summary>
        public BluetoothPermissions() : this(true, false, true, false) { }

        public BluetoothPermissions(
            bool scan = true,
            bool advertise = true,
            bool connect = true,
            bool bluetoothLocation = true)
        {
            _scan = scan;
            _advertise = advertise;
            _connect = connect;
            _bluetoothLocation = bluetoothLocation;
        }

        (string androidPermission, bool isRuntime)[] _requiredPermissions;

        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // The flags never change after construction and the SDK level is fixed for the
                // device, so the first result stays valid for every later read.
                if (_requiredPermissions != null)
                {
                    return _requiredPermissions;
                }

                var perms = new List<(string permission, bool runtime)>();

                var sdkInt = (int)Build.VERSION.SdkInt;

                if (sdkInt >= (int)BuildVersionCodes.S)
                {
                    if (_scan)
                    {
                        perms.Add((global::Android.Manifest.Permission.BluetoothScan, true));
                    }

                    if (_advertise)
                    {
                        perms.Add((global::Android.Manifest.Permission.BluetoothAdvertise, true));
                    }

                    if (_connect)
                    {
                        perms.Add((global::Android.Manifest.Permission.BluetoothConnect, true));
                    }

                    if (_bluetoothLocation)
                    {
                        perms.Add((global::Android.Manifest.Permission.AccessFineLocation, true));
                    }
                }
                else if (sdkInt <= 30)
                {
                    // Below API 31 the bluetoothLocation flag is not consulted; for example, API
                    // 28 with the default flags yields Bluetooth, AccessCoarseLocation and
                    // BluetoothAdmin.
                    perms.Add((global::Android.Manifest.Permission.Bluetooth, true));

                    // API 29 (Q) and 30 get fine location, and older levels get coarse location.
                    if (sdkInt >= (int)BuildVersionCodes.Q)
                    {
                        perms.Add((global::Android.Manifest.Permission.AccessFineLocation, true));
                    }
                    else
                    {
                        perms.Add((global::Android.Manifest.Permission.AccessCoarseLocation, true));
                    }

                    if (_scan || _connect || _advertise)
                    {
                        perms.Add((global::Android.Manifest.Permission.BluetoothAdmin, true));
                    }
                }

                _requiredPermissions = perms.ToArray();

                return _requiredPermissions;
            }
        }
    }
}
