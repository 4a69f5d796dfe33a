// Stand-in for Plugin.Settings (not served by any registry). Only the members the built code calls: string, bool
// and int values by key, kept in <data>/shared_prefs/settings.json under the phone's data folder (PhoneStorage),
// so a setting survives a restart. The file is read on every access, so a changed data folder is followed.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;
using StandIns;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        sealed class FileSettings : ISettings
        {
            static readonly object FileLock = new object();

            static string FilePath => Path.Combine(PhoneStorage.Folder("shared_prefs"), "settings.json");

            public string GetValueOrDefault(string key, string defaultValue)
            {
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }

            public bool GetValueOrDefault(string key, bool defaultValue)
            {
                return Read().TryGetValue(key, out var value) && bool.TryParse(value, out var b) ? b : defaultValue;
            }

            public int GetValueOrDefault(string key, int defaultValue)
            {
                return Read().TryGetValue(key, out var value)
                    && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
            }

            public void AddOrUpdateValue(string key, string value)
            {
                Write(key, value);
            }

            public void AddOrUpdateValue(string key, bool value)
            {
                Write(key, value.ToString());
            }

            public void AddOrUpdateValue(string key, int value)
            {
                Write(key, value.ToString(CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Every value is kept as a string in one JSON file that is read whole on each call,
            /// whereas the real plugin keeps typed values in Android SharedPreferences; so here a
            /// stored value that does not parse as the type asked for gives the default.
            /// </summary>
            static Dictionary<string, string> Read()
            {
                lock (FileLock)
                {
                    var path = FilePath;
                    return File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
            }

            static void Write(string key, string value)
            {
                lock (FileLock)
                {
                    var values = Read();
                    values[key] = value;
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                }
            }
        }
    }
}

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        void AddOrUpdateValue(string key, string value);

        void AddOrUpdateValue(string key, bool value);

        void AddOrUpdateValue(string key, int value);
    }
}
