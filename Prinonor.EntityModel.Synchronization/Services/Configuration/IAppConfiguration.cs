/*
 * Read-only application settings: a base URL, the URLs for login, logout, refresh, password change
 * and reset, blobs and app logs, and two version strings.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public interface IAppConfiguration
    {
        string BaseUrl { get; }
        string LoginUrl { get; }
        string LogoutUrl { get; }
        string RefreshUrl { get; }
        string ChangePasswordUrl { get; }
        string ResetPasswordUrl { get; }
        string BlobUrl { get; }
        string AppLogs { get; }
        string VersionVariantString { get; }
        string ShortVersionVariantString { get; }

        /// <summary>
        /// A flag for showing the dev area, plus a separate meta-server URL.
        /// </summary>
        bool IsDevAreaVisible { get; }
        string MetaServerUrl { get; }
    }
}
