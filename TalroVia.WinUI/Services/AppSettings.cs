/*
 * Reads and writes string preferences in the app's local settings container, keyed by name, where
 * a missing key reads back as an empty string.
 */
using TalroVia.Core.Shared.Settings;

using Newtonsoft.Json;

using Windows.Storage;

namespace TalroVia.WinUI.Services;

public class AppSettings : IAppSettings
{
    public string GetPreferenceByKey(string key)
    {
        ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
        if (localSettings.Values.ContainsKey(key))
        {
            // Returns null if the stored value is not a string.
            return localSettings.Values[key] as string;
        }
        return string.Empty;
    }

    public void SavePreferenceByKey(string key, string value)
    {
        ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
        localSettings.Values[key] = value;
    }
}
