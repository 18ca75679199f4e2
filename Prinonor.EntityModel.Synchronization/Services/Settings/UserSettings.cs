/*
 * Keeps the numpad flag in Xamarin.Essentials Preferences, shared by all users of the app,
 * defaulting to true when never set.
 */
using Xamarin.Essentials;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public static class UserSettings
    {
        private const string isNumpadEnabledKey = "IsNumpadEnabled";

        public static bool IsNumpadEnabled
        {
            get => Preferences.Get(isNumpadEnabledKey, true);
            set => Preferences.Set(isNumpadEnabledKey, value);
        }
    }
}
