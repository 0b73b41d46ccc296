// Stand-in for the Plugin.Settings plug-in: the app's key-value settings store.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>
        /// The plugin's members also take an optional fileName; these take none.
        /// </summary>
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        long GetValueOrDefault(string key, long defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        double GetValueOrDefault(string key, double defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, long value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, double value);
        bool Contains(string key);
        void Remove(string key);
        void Clear();
    }
}
