/*
 * A development configuration whose base URL can be overridden at runtime. The override is kept in
 * Xamarin.Essentials Preferences, so it persists across app launches. It also shows the dev area
 * and adds a "dev" suffix to the version header.
 */
using Xamarin.Essentials;

namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public class DevConfiguration : BaseConfiguration
    {
        protected const string baseUrlKey = "baseurl";

        /// <summary>
        /// Until SetBaseUrl stores a value, reads fall back to the built-in dev address.
        /// </summary>
        public override string BaseUrl => Preferences.Get(baseUrlKey, _baseUrl);

        public override void SetBaseUrl(string baseUrl)
        {
            Preferences.Set(baseUrlKey, baseUrl);
        }

        public override string VersionVariantString => "Dev Version";
        public override bool IsDevAreaVisible => true;
        public override string MetaServerUrl => "https://$-meta.company.example/";
        public override string ShortVersionVariantString => "dev";

        private string _baseUrl = "https://$-dev.company.example/";
    }
}
