// Stand-in for Mono.Android's Android.Runtime, Android.Locations, Android.Provider and Android.Manifest (see Java.cs).
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Names the app's Resource class (written into the generated Resource.designer.cs).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }

        public bool IsApplication { get; set; }

        /// <summary>The Resource class of the loaded app, or null.</summary>
        internal static Type ApplicationResourceClass() => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => (Assembly: a, Attr: a.GetCustomAttribute<ResourceDesignerAttribute>()))
            .Where(x => x.Attr != null && x.Attr.IsApplication)
            .Select(x => x.Assembly.GetType(x.Attr.FullName)).FirstOrDefault();
    }

    public static class ResourceIdManager
    {
        /// <summary>On Android this copies the app's resource ids into the Resource classes of its libraries. Here the
        /// app is the only assembly with resources, and its ids are the constants aapt gave it: nothing to copy.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    public static class StreamExtensions
    {
        /// <summary>Whether a read would return data without waiting.</summary>
        public static bool IsDataAvailable(this Stream stream) => stream.CanSeek && stream.Position < stream.Length;
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>Location is switched on in the simulated phone.</summary>
        public bool IsLocationEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider) => IsLocationEnabled && (provider == GpsProvider || provider == NetworkProvider);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothAdvertise = "android.permission.BLUETOOTH_ADVERTISE";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
