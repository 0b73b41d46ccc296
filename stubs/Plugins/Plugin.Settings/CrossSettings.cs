// Stand-in for the Plugin.Settings plug-in: settings kept in Settings.json in the app's data folder
// (the folder named by PROVIDER_DATA, else Provider under the user's local application data), so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>
    /// Stores every value as an invariant-culture string in one JSON file, where the plugin uses
    /// each platform's native preferences.
    /// </summary>
    internal class FileSettings : ISettings
    {
        private readonly object locker = new object();
        private Dictionary<string, string> values;
        private string loadedPath;

        private static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PROVIDER_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Provider");
                }
                return Path.Combine(folder, "Settings.json");
            }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                var path = FilePath;
                if (values == null || path != loadedPath)
                {
                    loadedPath = path;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        private T Get<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                return Values.TryGetValue(key, out var text) && text != null
                    ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                    : defaultValue;
            }
        }

        private bool Set(string key, IConvertible value)
        {
            lock (locker)
            {
                var text = value?.ToString(CultureInfo.InvariantCulture);
                if (Values.TryGetValue(key, out var old) && old == text)
                {
                    return false;
                }
                Values[key] = text;
                Save();
                return true;
            }
        }

        /// <summary>
        /// Only these five types here; the plugin also has decimal, float, DateTime and Guid
        /// overloads.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public long GetValueOrDefault(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public double GetValueOrDefault(string key, double defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public bool AddOrUpdateValue(string key, long value) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool AddOrUpdateValue(string key, double value) => Set(key, value);

        public bool Contains(string key)
        {
            lock (locker)
            {
                return Values.ContainsKey(key);
            }
        }

        public void Remove(string key)
        {
            lock (locker)
            {
                if (Values.Remove(key))
                {
                    Save();
                }
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                Values.Clear();
                Save();
            }
        }
    }
}
