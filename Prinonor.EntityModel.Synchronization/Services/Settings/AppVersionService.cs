/*
 * Returns the app version string reported by Xamarin.Essentials AppInfo.
 */
using Xamarin.Essentials;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class AppVersionService : IAppVersionService
    {
        public string GetAppVersion()
        {
            return AppInfo.VersionString;
        }
    }
}
