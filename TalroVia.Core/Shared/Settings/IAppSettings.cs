/*
 * String preferences saved and read back by key.
 */
namespace TalroVia.Core.Shared.Settings;

public interface IAppSettings
{
    string GetPreferenceByKey(string key);
    
    void SavePreferenceByKey(string key, string value);
}
