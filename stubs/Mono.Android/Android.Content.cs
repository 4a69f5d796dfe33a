// Stand-in for Mono.Android's Android.Content, Android.Net, Android.Database and AndroidX.Core.Content (see Java.cs):
// contexts, intents, receivers, and reading a file that another app shares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Database;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string LocationService = "location";
        public const string NfcService = "nfc";

        public string PackageName => Instrumentation.Current.PackageName;

        public ContentResolver ContentResolver => new ContentResolver();

        public PackageManager PackageManager => new PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name) => Instrumentation.Current.GetSystemService(name);

        /// <summary>The app's own folder in shared storage (sdcard/Android/data/PACKAGE/files), made on first use.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            string dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "data", PackageName, "files", type ?? "");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        /// <summary>The app's private folder (data/PACKAGE/files), made on first use.</summary>
        public Java.IO.File FilesDir
        {
            get
            {
                string dir = Path.Combine(Instrumentation.Current.DataDirectory, "data", PackageName, "files");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        public virtual void StartActivity(Intent intent) => Instrumentation.Current.ExecStartActivity(this, intent);

        /// <summary>
        /// This stub always returns null. On Android it returns the current sticky broadcast that
        /// matches the filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Instrumentation.Current.RegisterReceiver(receiver, filter);
            return null;
        }

        public void SendBroadcast(Intent intent) => Instrumentation.Current.SendBroadcast(this, intent);
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        /// <summary>An explicit intent for the activity class.</summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Component = o.Component;
            Flags = o.Flags;
            Categories.AddRange(o.Categories);
            foreach (var e in o._extras) _extras[e.Key] = e.Value;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Scheme => Data?.Scheme;

        /// <summary>The MIME type.</summary>
        public string Type { get; private set; }

        /// <summary>The activity class an explicit intent names.</summary>
        public Type Component { get; set; }

        public ActivityFlags Flags { get; private set; }

        public List<string> Categories { get; } = new List<string>();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        /// <summary>
        /// Android's setType clears any data already set, and setting data clears the type. This
        /// stub keeps both.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }

        public Intent PutExtra(string name, bool value) { _extras[name] = value; return this; }

        public Intent PutExtra(string name, IParcelable value) { _extras[name] = value; return this; }

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out object v) ? v as Java.Lang.Object : null;

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out object v) ? v as string : null;

        /// <summary>Takes other's action (when this has none), data and extras, as the system does for a pending intent.</summary>
        internal void FillIn(Intent other)
        {
            if (Action == null) Action = other.Action;
            if (Data == null) Data = other.Data;
            foreach (var e in other._extras) _extras[e.Key] = e.Value;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action) { _actions.Add(action); }

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    /// <summary>Reads what a content: (or file:) URI points at; content URIs come from a FileProvider.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public const string DisplayNameColumn = "_display_name";

        /// <summary>
        /// The projection, selection, selection arguments and sort order are ignored. The cursor
        /// always has the display name and size columns, with one row when the file exists and none
        /// otherwise.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            string path = PathOf(uri);
            var cursor = new MatrixCursor(new[] { DisplayNameColumn, "_size" });
            if (File.Exists(path)) cursor.AddRow(new object[] { Path.GetFileName(path), new FileInfo(path).Length });
            return cursor;
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(PathOf(uri));

        static string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            return AndroidX.Core.Content.FileProvider.PathFor(uri) ?? throw new FileNotFoundException("No content provider for " + uri);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
    }

    /// <summary>What the phone knows of installed apps: here the one app, from its manifest.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Instrumentation.Current.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo(packageName, Instrumentation.Current.Manifest?.Attribute(Instrumentation.AndroidNs + "versionName")?.Value);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName)
        {
            PackageName = packageName;
            VersionName = versionName;
        }

        public string PackageName { get; }

        public string VersionName { get; }
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        FullSensor = 10,
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        ColorStateList(Android.Graphics.Color color) { DefaultColor = color; }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}

namespace Android.OS
{
    /// <summary>An object that can travel in an intent.</summary>
    public interface IParcelable
    {
    }
}

namespace Android.Net
{
    /// <summary>scheme:[//authority]path, as Android parses it.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
            string rest = text;
            int colon = text.IndexOf(':');
            int slash = text.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = text.Substring(0, colon);
                rest = text.Substring(colon + 1);
            }
            if (rest.StartsWith("//"))
            {
                int end = rest.IndexOf('/', 2);
                Authority = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                rest = end < 0 ? "" : rest.Substring(end);
            }
            int cut = rest.IndexOfAny(new[] { '?', '#' });
            Path = System.Uri.UnescapeDataString(cut < 0 ? rest : rest.Substring(0, cut));
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string Path { get; }

        public string LastPathSegment => Path.Split('/').LastOrDefault(s => s.Length > 0);

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => _text;
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
    }

    /// <summary>A cursor over rows kept in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows = new List<object[]>();
        int _position = -1;

        public MatrixCursor(string[] columnNames) { _columns = columnNames; }

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(_columns, columnName);
            if (index < 0) throw new ArgumentException("column '" + columnName + "' does not exist");
            return index;
        }

        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Shares a file with other apps as a content: URI.</summary>
    public static class FileProvider
    {
        static readonly List<string> Shared = new List<string>();

        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            int index;
            lock (Shared)
            {
                Shared.Add(file.AbsolutePath);
                index = Shared.Count - 1;
            }
            return Android.Net.Uri.Parse("content://" + authority + "/" + index + "/" + System.Uri.EscapeDataString(System.IO.Path.GetFileName(file.AbsolutePath)));
        }

        internal static string PathFor(Android.Net.Uri uri)
        {
            string[] parts = uri.Path.Split('/');
            lock (Shared) return parts.Length > 1 && int.TryParse(parts[1], out int i) && i < Shared.Count ? Shared[i] : null;
        }
    }
}
