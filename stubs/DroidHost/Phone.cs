// Stand-in for Android's system side (DroidHost, see Program.cs): the app's task of activities with their lifecycle
// and launch modes, what an intent for another app does (written to the outbox or noted), the home screen, and the
// phone's Bluetooth bonds, which are those of the simulated radio (stubs/Devices).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Acr.UserDialogs;
using Android.OS;
using AndroidX.Core.Content;
using Devices;
using StandIns;
using Xamarin.Forms;

namespace DroidHost
{
    public class Phone : Instrumentation
    {
        readonly Handler _main = new Handler(Looper.MainLooper);
        readonly HashSet<Activity> _resumed = new HashSet<Activity>();

        public Phone(string dataDirectory, TextWriter output)
        {
            DataDirectory = dataDirectory;
            Output = output;
            App = typeof(WelriVik.Droid.SplashScreen).Assembly;
            ShowProgressDialogs();
        }

        /// <summary>The progress dialogs of the Acr.UserDialogs stand-in (it sends them through MessagingCenter) are
        /// shown as Android dialogs that only the app closes.</summary>
        void ShowProgressDialogs()
        {
            var shown = new Dictionary<ProgressDialogConfig, AlertDialog>();
            MessagingCenter.Subscribe<IUserDialogs, ProgressDialogConfig>(this, UserDialogs.ShowProgressMessage, (sender, config) => _main.Post(() =>
            {
                shown[config] = new AlertDialog.Builder(Top ?? (Context)Application).SetTitle(config.Title).SetCancelable(false).Create();
                shown[config].Show();
            }));
            MessagingCenter.Subscribe<IUserDialogs, ProgressDialogConfig>(this, UserDialogs.HideProgressMessage, (sender, config) => _main.Post(() =>
            {
                if (shown.Remove(config, out AlertDialog dialog)) dialog.Dismiss();
            }));
        }

        public TextWriter Output { get; }

        /// <summary>The installed app.</summary>
        public Assembly App { get; }

        /// <summary>The app's task, the activity on the screen last.</summary>
        public List<Activity> Task { get; } = new List<Activity>();

        /// <summary>The activity on the screen, or null on the home screen.</summary>
        public Activity Top => Task.LastOrDefault(a => _resumed.Contains(a));

        public string AppLabel => (string)Manifest?.Element("application")?.Attribute(AndroidNs + "label") ?? PackageName;

        /// <summary>What the launcher icon does: starts the activity marked MainLauncher.</summary>
        public void LaunchApp()
        {
            Type launcher = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.Component = launcher;
            Start(intent);
        }

        /// <summary>What a file manager does with a file: shares it as a content: URI with the activity whose manifest
        /// entry takes VIEW intents.</summary>
        public void OpenFile(string path)
        {
            var intent = new Intent(Intent.ActionView)
            {
                Data = FileProvider.GetUriForFile(Application, "files.provider", new Java.IO.File(path)),
                Component = ViewActivity(),
            };
            Start(intent);
        }

        Type ViewActivity()
        {
            string name = Manifest?.Element("application")?.Elements("activity")
                .Where(a => a.Descendants("action").Any(x => (string)x.Attribute(AndroidNs + "name") == Intent.ActionView))
                .Select(a => (string)a.Attribute(AndroidNs + "name")).FirstOrDefault();
            return App.GetTypes().FirstOrDefault(t => name != null && t.GetCustomAttribute<ActivityAttribute>()?.Name == name)
                ?? throw new InvalidOperationException("no activity of the app opens files");
        }

        public override void ExecStartActivity(Context who, Intent intent)
        {
            if (intent.Component != null)
            {
                _main.Post(() => Start(intent));
            }
            else if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
            {
                _main.Post(GoHome);
            }
            else if (intent.Action == Intent.ActionView && intent.Data != null)
            {
                // An implicit intent reaches no other app here: a VIEW with data is written to the
                // outbox, and any other action is only noted in the output; Android would resolve
                // the intent to a matching activity or throw ActivityNotFoundException when there
                // is none.
                PhoneStorage.Deliver("open", new[] { "Open: " + intent.Data }, Array.Empty<string>());
            }
            else
            {
                Output.WriteLine("system: " + intent.Action + " was opened");
            }
        }

        void Start(Intent intent)
        {
            Type type = intent.Component;
            ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            Activity existing = Task.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            bool reuse = existing != null && (attribute.LaunchMode == LaunchMode.SingleInstance || attribute.LaunchMode == LaunchMode.SingleTask
                || ((intent.Flags & ActivityFlags.ClearTop) != 0) || (existing == Task.Last() && ((intent.Flags & ActivityFlags.SingleTop) != 0 || attribute.LaunchMode == LaunchMode.SingleTop)));
            Activity top = Top;
            // The activity left behind is only paused, while Android would also call onStop once
            // the new activity covers it.
            if (top != null && top != existing) Pause(top);
            foreach (Activity noHistory in Task.Where(a => a != existing && a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true).ToList())
                noHistory.Finish();
            if (reuse)
            {
                foreach (Activity above in Task.Skip(Task.IndexOf(existing) + 1).ToList()) above.Finish();
                CallActivityOnNewIntent(existing, intent);
                Resume(existing);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Task.Add(activity);
            CallActivityOnCreate(activity, null);
            if (activity.IsFinishing) return;
            CallActivityOnStart(activity);
            CallActivityOnPostCreate(activity, null);
            Resume(activity);
        }

        void Resume(Activity activity)
        {
            if (!_resumed.Add(activity)) return;
            CallActivityOnResume(activity);
        }

        void Pause(Activity activity)
        {
            if (_resumed.Remove(activity)) CallActivityOnPause(activity);
        }

        /// <summary>
        /// Going home only pauses the top activity, with none of the onStop call Android makes.
        /// </summary>
        void GoHome()
        {
            Activity top = Top;
            if (top != null) Pause(top);
        }

        public override void OnActivityFinished(Activity activity, bool affinity)
        {
            _main.Post(() =>
            {
                int index = Task.IndexOf(activity);
                if (index < 0) return;
                List<Activity> closing = affinity ? Task.Take(index + 1).ToList() : new List<Activity> { activity };
                bool wasOnScreen = closing.Contains(Top);
                foreach (Activity a in closing)
                {
                    // A finished activity is paused and taken out of the task with no onStop or
                    // onDestroy call, both of which Android makes.
                    Pause(a);
                    Task.Remove(a);
                }
                if (wasOnScreen && Task.Count > 0) Resume(Task.Last());
            });
        }

        public override IEnumerable<string> BondedAddresses() => Radio.All.Select(p => p.Address).Where(a => Radio.BondKey(a) != null).ToList();

        public override bool CreateBond(string address)
        {
            BlePeripheral device = Radio.Find(address);
            if (device == null) return false;
            // The bond is made at once with the device's own PIN, whereas Android's createBond
            // only starts pairing, may ask the user for the PIN and reports the outcome later.
            Radio.Bond(address, device.PairingPin);
            return true;
        }

        public override bool RemoveBond(string address) => Radio.RemoveBond(address);

        public override string RemoteDeviceName(string address) => Radio.Find(address)?.Name;

        public override BluetoothDeviceType RemoteDeviceType(string address) => Radio.Find(address) != null ? BluetoothDeviceType.Le : BluetoothDeviceType.Unknown;
    }
}
