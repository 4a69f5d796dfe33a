// Stand-in for Mono.Android's Android.App (see Java.cs): activities, dialogs, and Instrumentation, the host's side of
// the simulated phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Nfc;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool ResizeableActivity { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : ContextWrapper
    {
        readonly List<View> _contentViews = new List<View>();

        public Activity()
        {
            Window = new Window(this);
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        /// <summary>The framework action bar; an AppCompat theme has none, so it stays null.</summary>
        public ActionBar ActionBar { get; protected set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnStart() { }

        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnPostResume() { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnNewIntent(Intent intent) { }

        /// <summary>Without an override, Back closes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Instrumentation.Current.OnActivityFinished(this, false);
        }

        /// <summary>Closes this activity and every one below it in its task.</summary>
        public void FinishAffinity()
        {
            IsFinishing = true;
            Instrumentation.Current.OnActivityFinished(this, true);
        }

        public void SetContentView(View view)
        {
            _contentViews.Clear();
            AddContentView(view);
        }

        public void AddContentView(View view) => _contentViews.Add(view);

        public T FindViewById<T>(int id) where T : View => _contentViews.Select(v => v.FindViewById(id)).OfType<T>().FirstOrDefault();
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application's context (one per process).</summary>
        public static Context Context => Instrumentation.Current.Application;
    }

    public class ActionBar : Java.Lang.Object
    {
        public Drawable Icon { get; private set; }

        public void SetIcon(Drawable icon) => Icon = icon;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
        Mutable = 0x2000000,
    }

    /// <summary>An intent handed to the system to be started later, with extras filled in then (NFC dispatch).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;
        readonly Intent _intent;
        readonly PendingIntentFlags _flags;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            _context = context;
            _intent = intent;
            _flags = flags;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent, flags);
        }

        /// <summary>Starts the intent; a mutable one first takes the action and extras of fillIn.</summary>
        public void Send(Intent fillIn)
        {
            Intent intent = new Intent(_intent);
            if (fillIn != null && (_flags & PendingIntentFlags.Mutable) != 0) intent.FillIn(fillIn);
            _context.StartActivity(intent);
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    /// <summary>A window over the activity. Shown dialogs are listed in Instrumentation.Dialogs for the host.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Instrumentation.Current.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Instrumentation.Current.Dialogs.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>What Back does to a cancelable dialog.</summary>
        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        EventHandler<DialogClickEventArgs> _itemHandler;

        AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public IReadOnlyList<string> Items { get; private set; } = new string[0];

        /// <summary>A view set in the dialog (a prompt's EditText).</summary>
        public View View { get; private set; }

        /// <summary>The button texts, positive first.</summary>
        public IEnumerable<(DialogButtonType Which, string Text)> Buttons =>
            new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative }
                .Where(_buttons.ContainsKey).Select(w => (w, _buttons[w].Text));

        /// <summary>Presses a button: runs its handler and closes the dialog.</summary>
        public void Click(DialogButtonType which)
        {
            Dismiss();
            _buttons[which].Handler?.Invoke(this, new DialogClickEventArgs((int)which));
        }

        /// <summary>Picks an item of the list.</summary>
        public void ClickItem(int index)
        {
            Dismiss();
            _itemHandler?.Invoke(this, new DialogClickEventArgs(index));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.Title = title; return this; }

            public Builder SetMessage(string message) { _dialog.Message = message; return this; }

            public Builder SetView(View view) { _dialog.View = view; return this; }

            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog._itemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Neutral, text, handler);

            Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[which] = (text, handler);
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    /// <summary>
    /// The system side of the simulated phone: where an app's calls to Android itself end up. It holds the storage
    /// folder, the system services, the receivers and the shown dialogs, and drives an activity's lifecycle. Starting
    /// and finishing activities is the host's part: it derives from this class and sets Current.
    /// </summary>
    public class Instrumentation
    {
        readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();
        readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        Application _application;

        public static Instrumentation Current { get; set; } = new Instrumentation();

        /// <summary>The phone's storage: a folder on this machine.</summary>
        public string DataDirectory { get; set; } = "droid-data";

        public static readonly System.Xml.Linq.XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>The installed app's manifest (AndroidManifest.xml beside the app), or null.</summary>
        public System.Xml.Linq.XElement Manifest { get; set; } = LoadManifest(System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        /// <summary>The app's package name, from its manifest.</summary>
        public string PackageName => (string)Manifest?.Attribute("package") ?? "app";

        static System.Xml.Linq.XElement LoadManifest(string file) => System.IO.File.Exists(file) ? System.Xml.Linq.XElement.Load(file) : null;

        public Application Application => _application ?? (_application = new Application());

        /// <summary>The dialogs on the screen, the newest last.</summary>
        public List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>False for a phone model without NFC: it has no NFC service.</summary>
        public bool HasNfc { get; set; } = true;

        /// <summary>Bluetooth, NFC and location: one of each for the phone.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == Context.NfcService && !HasNfc) return null;
            lock (_services)
            {
                if (!_services.TryGetValue(name, out Java.Lang.Object service))
                {
                    switch (name)
                    {
                        case Context.BluetoothService: service = new BluetoothManager(); break;
                        case Context.NfcService: service = new NfcManager(); break;
                        case Context.LocationService: service = new LocationManager(); break;
                        default: return null;
                    }
                    _services[name] = service;
                }
                return service;
            }
        }

        readonly HashSet<string> _bonds = new HashSet<string>();

        /// <summary>The addresses of the Bluetooth devices the phone is bonded with.</summary>
        public virtual IEnumerable<string> BondedAddresses()
        {
            lock (_bonds) return _bonds.ToList();
        }

        public virtual bool CreateBond(string address)
        {
            lock (_bonds) return _bonds.Add(address);
        }

        public virtual bool RemoveBond(string address)
        {
            lock (_bonds) return _bonds.Remove(address);
        }

        /// <summary>The name a remote Bluetooth device reports, or null when none is known.</summary>
        public virtual string RemoteDeviceName(string address) => null;

        public virtual BluetoothDeviceType RemoteDeviceType(string address) => BluetoothDeviceType.Unknown;

        /// <summary>Starts the activity an intent names, or hands an implicit intent to whatever handles it.</summary>
        public virtual void ExecStartActivity(Context who, Intent intent) { }

        /// <summary>An activity (with affinity: and those below it) has finished.</summary>
        public virtual void OnActivityFinished(Activity activity, bool affinity) { }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers) _receivers.Add((receiver, filter));
        }

        /// <summary>Delivers the intent, on the main thread, to every receiver whose filter has its action.</summary>
        public void SendBroadcast(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers) targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            var handler = new Handler(Looper.MainLooper);
            foreach (var receiver in targets) handler.Post(() => receiver.OnReceive(context, intent));
        }

        public void CallActivityOnCreate(Activity activity, Bundle bundle) => activity.OnCreate(bundle);

        public void CallActivityOnStart(Activity activity) => activity.OnStart();

        public void CallActivityOnPostCreate(Activity activity, Bundle bundle) => activity.OnPostCreate(bundle);

        public void CallActivityOnResume(Activity activity)
        {
            activity.OnResume();
            activity.OnPostResume();
        }

        public void CallActivityOnPause(Activity activity) => activity.OnPause();

        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.OnNewIntent(intent);
    }
}
