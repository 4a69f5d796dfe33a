// Stand-in part shared by the Xamarin.Essentials, Plugin.Settings and Plugin.Messaging stand-ins (linked into
// each): the phone's data folder and its outbox. The data folder is the environment variable DROID_DATA, which
// the Android host stand-in (or a test) sets before the app starts; without it, ./droid-data. Whatever the
// phone would hand to another app (share, open a link, e-mail) is written to <data>/outbox and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace StandIns
{
    internal static class PhoneStorage
    {
        internal const string DataFolderVariable = "DROID_DATA";

        /// <summary>Read on every use, so a host or test that sets the variable later is followed.</summary>
        internal static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                return Path.GetFullPath(string.IsNullOrEmpty(folder) ? "droid-data" : folder);
            }
        }

        /// <summary>A subfolder of the data folder, created when missing.</summary>
        internal static string Folder(string name)
        {
            var path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes one hand-over to its own folder in the outbox: message.txt with the lines, and a copy of each
        /// file (a file that is not there is noted in message.txt, as a mail app would open without it).
        /// Prints where it went and returns that folder.
        /// </summary>
        internal static string Deliver(string kind, IList<string> lines, IEnumerable<string> files)
        {
            var outbox = Folder("outbox");
            var stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            var folder = Path.Combine(outbox, stamp + "-" + kind);
            for (int n = 2; Directory.Exists(folder); n++)
            {
                folder = Path.Combine(outbox, stamp + "-" + kind + "-" + n);
            }
            Directory.CreateDirectory(folder);

            var text = new List<string>(lines);
            foreach (var file in files)
            {
                if (File.Exists(file))
                {
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                    text.Add("Attached: " + Path.GetFileName(file));
                }
                else
                {
                    text.Add("Missing attachment: " + file);
                }
            }
            File.WriteAllLines(Path.Combine(folder, "message.txt"), text);

            Console.WriteLine("outbox: " + kind + " -> " + folder);
            foreach (var line in text)
            {
                Console.WriteLine("  " + line);
            }
            return folder;
        }
    }
}
