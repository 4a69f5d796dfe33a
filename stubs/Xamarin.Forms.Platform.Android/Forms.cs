// Stand-in for Xamarin.Forms.Platform.Android.dll, the Android platform of Xamarin.Forms (its NuGet build needs the real
// Mono.Android). Forms.Init sets Device.PlatformServices so that Forms runs on the Android stand-in's main looper;
// FormsAppCompatActivity.LoadApplication puts the app on the screen (Platform.cs); renderers are in Renderers.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(Xamarin.Forms.Platform.Android.ResourcesProvider))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete; use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable 618
            Context = activity;
#pragma warning restore 618
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(activity);
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // The idiom is fixed to Phone in this stub, whereas Xamarin.Forms on Android picks
            // Phone or Tablet from the screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    /// <summary>Names the renderer for a Forms view type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        readonly Context _context;
        readonly Handler _main = new Handler(Looper.MainLooper);

        public AndroidPlatformServices(Context context) { _context = context; }

        public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, unlike Xamarin.Forms on Android, which follows the device's
        /// dark or light mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(action);

        public Ticker CreateTicker() => new LooperTicker(_main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Android's text sizes, in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // A fixed table that ignores targetElementType and useOldSizes, unlike Xamarin.Forms,
            // which derives the sizes from Android's text appearance.
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                HttpResponseMessage response = await client.GetAsync(uri, cancellationToken);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppFolderStorage(_context.FilesDir.AbsolutePath);

        /// <summary>Asks the system to show the link, as a phone opens it in a browser.</summary>
        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView) { Data = global::Android.Net.Uri.Parse(uri.AbsoluteUri) };
            _context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () =>
            {
                if (callback()) _main.PostDelayed(tick, ms);
            };
            _main.PostDelayed(tick, ms);
        }

        public void QuitApplication() => (_context as global::Android.App.Activity)?.FinishAffinity();

        /// <summary>A view's natural size: a line of text about 8 units a character and 20 high, or a 40 unit square.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Xamarin.Forms measures the native view through its renderer; this stub only
            // estimates from the text length, so a 10-character label with no width limit is 80 by
            // 20.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            if (text == null) return new SizeRequest(new Size(40, 40));
            double width = Math.Min(text.Length * 8, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            double lines = width <= 0 ? 1 : Math.Ceiling(text.Length * 8 / Math.Max(width, 1));
            return new SizeRequest(new Size(width, 20 * Math.Max(1, lines)));
        }

        sealed class LooperTicker : Ticker
        {
            readonly Handler _main;
            bool _enabled;

            public LooperTicker(Handler main) { _main = main; }

            protected override void EnableTimer()
            {
                if (_enabled) return;
                _enabled = true;
                _main.PostDelayed(Tick, 16);
            }

            protected override void DisableTimer() => _enabled = false;

            void Tick()
            {
                if (!_enabled) return;
                SendSignals();
                if (_enabled) _main.PostDelayed(Tick, 16);
            }
        }

        /// <summary>Application storage for Forms, in the app's private folder.</summary>
        sealed class AppFolderStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public AppFolderStorage(string root) { _root = root; }

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The simulated phone's screen: 1080 x 1920 pixels at three pixels a unit.</summary>
    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values here, while Xamarin.Forms reads them from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>The system resources that Application asks for; the app uses none of Android's text styles.</summary>
    public class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty in this stub, whereas the Xamarin.Forms Android provider supplies its built-in
        /// text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
