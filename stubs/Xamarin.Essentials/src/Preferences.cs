// Stand-in for Xamarin.Essentials.Preferences: key/value settings kept in a small JSON file under the user's local app data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Lock = new object();

        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "TalroVia", "preferences.json");

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        /// <summary>
        /// A null value is kept as a null entry in the file, while Xamarin.Essentials removes the
        /// key; Get gives the default either way.
        /// </summary>
        public static void Set(string key, string value) => Set<object>(key, value);

        public static void Set(string key, bool value) => Set<object>(key, value);

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Lock)
            {
                return Load().TryGetValue(key, out var value) && value != null ? (T) Convert.ChangeType(value, typeof(T)) : defaultValue;
            }
        }

        private static void Set<T>(string key, T value)
        {
            lock (Lock)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        private static Dictionary<string, object> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }
    }
}
