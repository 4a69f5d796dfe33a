// The phone's user (DroidHost, see Program.cs): reads one command a line and shows the screen after each.
//   tap <text|#n>      tap what shows that text, or number n (a button, row, toolbar item, tappable label...)
//   type <#n> <text>   type into entry n (and press Done)
//   pick <#n> <item>   choose an item of picker n
//   answer <text>      answer the open dialog: a button or choice with that text; any other text is typed into
//                      the dialog's input and confirmed
//   back               the Back key: closes the open dialog, else goes to the activity (MainActivity.OnBackPressed)
//   wait <seconds>     let time pass
//   nfc                hold the phone to the simulated stick's NFC tag (until the next command other than wait)
//   drop               the simulated stick goes out of Bluetooth range
//   unlock, lock       the user unlocks (locks) the simulated stick at the stick itself; the app sees it in the
//                      status byte of the stick's next reply
//   trip <address>     the drive at that address on the stick's network trips (its external trip input opens)
//   quit
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Nfc;
using Android.OS;
using Android.Widget;

namespace DroidHost
{
    public sealed class Shell
    {
        readonly Phone _phone;
        readonly TextReader _input;
        readonly TextWriter _output;
        readonly Handler _main = new Handler(Looper.MainLooper);

        public Shell(Phone phone, TextReader input, TextWriter output)
        {
            _phone = phone;
            _input = input;
            _output = output;
            Screen = new Screen(phone);
        }

        public Screen Screen { get; }

        public void Run()
        {
            Settle();
            Show();
            string line;
            while ((line = _input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                _output.WriteLine("> " + line);
                if (line == "quit") break;
                try
                {
                    Execute(line);
                }
                catch (Exception e)
                {
                    _output.WriteLine("! " + (e.InnerException ?? e).Message);
                }
                Settle();
                Show();
            }
            _main.Post(() => Looper.MainLooper.Quit());
        }

        public void Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            string command = parts[0];
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            if (command != "wait" && command != "nfc") OnMain(World.TakeTagAway);
            switch (command)
            {
                case "tap":
                    OnMain(() => (Find(argument).Tap ?? throw new InvalidOperationException("that cannot be tapped"))());
                    break;
                case "type":
                case "pick":
                    string[] args = argument.Split(new[] { ' ' }, 2);
                    string value = args.Length > 1 ? args[1] : "";
                    OnMain(() =>
                    {
                        Screen.Item item = Find(args[0]);
                        Action<string> act = command == "type" ? item.Type : item.Pick;
                        (act ?? throw new InvalidOperationException("that is no " + (command == "type" ? "entry" : "picker")))(value);
                    });
                    break;
                case "answer":
                    OnMain(() => Answer(argument));
                    break;
                case "back":
                    OnMain(Back);
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "nfc":
                    OnMain(() =>
                    {
                        Tag tag = World.HoldTagToPhone();
                        if (!NfcAdapter.GetDefaultAdapter(Application.Context).DispatchTag(tag))
                            _output.WriteLine("nfc: no app on the screen takes the tag");
                    });
                    break;
                case "drop":
                    OnMain(World.Stick.Drop);
                    break;
                case "unlock":
                case "lock":
                    OnMain(() => World.Stick.Locked = command == "lock");
                    break;
                case "trip":
                    (World.Stick.Drives.FirstOrDefault(d => d.Address.ToString() == argument)
                        ?? throw new ArgumentException("no drive at address " + argument)).TripExternally();
                    break;
                default:
                    throw new ArgumentException("unknown command: " + command);
            }
        }

        Screen.Item Find(string what)
        {
            if (what.StartsWith("#") && int.TryParse(what.Substring(1), out int n))
            {
                if (n < 1 || n > Screen.Items.Count) throw new ArgumentException("there is no #" + n);
                return Screen.Items[n - 1];
            }
            return Screen.Items.FirstOrDefault(i => string.Equals(i.Text.Trim(), what, StringComparison.OrdinalIgnoreCase))
                ?? Screen.Items.FirstOrDefault(i => i.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("nothing on the screen shows \"" + what + "\"");
        }

        void Answer(string text)
        {
            var dialog = _phone.Dialogs.LastOrDefault() as AlertDialog ?? throw new InvalidOperationException("no dialog to answer");
            var button = dialog.Buttons.Where(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase)).ToList();
            int item = dialog.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (button.Count > 0) dialog.Click(button[0].Which);
            else if (item >= 0) dialog.ClickItem(item);
            else if (dialog.View is EditText input)
            {
                input.Text = text;
                dialog.Click(DialogButtonType.Positive);
            }
            else throw new ArgumentException("the dialog offers no \"" + text + "\"");
        }

        void Back()
        {
            Dialog dialog = _phone.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (!dialog.Cancelable) throw new InvalidOperationException("the dialog does not close with Back");
                dialog.Cancel();
                return;
            }
            (_phone.Top ?? throw new InvalidOperationException("the home screen has nothing to go back to")).OnBackPressed();
        }

        /// <summary>Runs on the main thread and waits for it; an exception comes back here.</summary>
        public void OnMain(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _main.Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw error;
        }

        /// <summary>Waits until the app has done what the last command started: the main thread idle for 300 ms
        /// (at most 5 s, as a page may poll for ever).</summary>
        public void Settle()
        {
            var total = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < 5000 && idle.ElapsedMilliseconds < 300)
            {
                Thread.Sleep(10);
                if (!Looper.MainLooper.IsIdle) idle.Restart();
            }
        }

        void Show()
        {
            string text = null;
            OnMain(() => text = Screen.Render());
            _output.Write(text);
            _output.Flush();
        }
    }
}
