/*
 * Supplies fixed, host-less API paths for authentication, blobs and app logs. Subclasses provide
 * the base address, the metadata server address, the version strings and whether the dev area is
 * shown, and decide how SetBaseUrl changes the base address.
 */
using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace Prinonor.EntityModel.Synchronization.Services
{
    public abstract class BaseConfiguration : IAppConfiguration, IWriteableAppConfiguration
    {
        public abstract string BaseUrl { get; }

        public string LoginUrl => "/api/auth/login";

        public string LogoutUrl => "/api/auth/logout";

        public string RefreshUrl => "/api/auth/refresh";

        public string ChangePasswordUrl => "/api/auth/password/change";

        public string ResetPasswordUrl => "/api/auth/password/reset";

        /// <summary>
        /// This is the only path that ends with a slash, so appending a blob identifier yields a
        /// path below it.
        /// </summary>
        public string BlobUrl => $"/api/blobs/raw/";

        public abstract string MetaServerUrl { get; }

        /// <summary>
        /// This is the writable side of the configuration; only the base address can be changed
        /// through it.
        /// </summary>
        public abstract void SetBaseUrl(string baseUrl);

        public string AppLogs => "/api/applogs";

        public abstract string VersionVariantString { get; }

        public abstract string ShortVersionVariantString { get; }

        public abstract bool IsDevAreaVisible { get; }
    }
}
