// Stand-in for an Android phone with the app installed (the "host"): the runnable start of the program. It plays
// Android: launches the app's launcher activity (SplashScreen), follows StartActivity to MainActivity, and shows the
// page on the screen as text; it reads one command a line from stdin (see Shell.cs). The simulated devices around the
// phone come from stubs/Devices (World.cs). Options: --data DIR (the phone's storage, default ./droid-data),
// --open FILE (start the app with a view intent for that file, as a file manager would) and --no-nfc (a phone model
// without NFC).
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;

namespace DroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "droid-data";
            string open = null;
            bool nfc = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--open" && i + 1 < args.Length) open = args[++i];
                else if (args[i] == "--no-nfc") nfc = false;
                else
                {
                    Console.Error.WriteLine("usage: DroidHost [--data DIR] [--open FILE] [--no-nfc]");
                    return 2;
                }
            }
            if (open != null && !File.Exists(open))
            {
                Console.Error.WriteLine("no such file: " + open);
                return 2;
            }

            Phone phone = Start(data, Console.Out);
            phone.HasNfc = nfc;
            var shell = new Shell(phone, Console.In, Console.Out);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (open != null) phone.OpenFile(open);
                else phone.LaunchApp();
            });
            new Thread(shell.Run) { IsBackground = true, Name = "stdin" }.Start();
            RunMainLoop(phone);
            return 0;
        }

        /// <summary>Sets up the phone on the calling thread, which becomes its main thread: storage, main looper,
        /// system side, and the simulated devices.</summary>
        public static Phone Start(string data, TextWriter output)
        {
            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            System.Environment.SetEnvironmentVariable("DROID_DATA", data);
            Looper.PrepareMainLooper();
            var phone = new Phone(data, output);
            Instrumentation.Current = phone;
            World.Create();
            return phone;
        }

        /// <summary>Runs the main thread until quit. An exception that escapes the app's code is reported, as Android
        /// logs a crash, and the loop goes on.</summary>
        public static void RunMainLoop(Phone phone)
        {
            while (true)
            {
                try
                {
                    Looper.Loop();
                    return;
                }
                catch (Exception e)
                {
                    phone.Output.WriteLine("E/AndroidRuntime: " + e);
                }
            }
        }
    }
}
