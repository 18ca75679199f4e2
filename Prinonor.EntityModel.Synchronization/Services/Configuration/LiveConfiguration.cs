/*
 * A production configuration with empty variant strings, so the version header carries the bare
 * app version. The dev area is hidden. The base URL is held only in memory and stays null until
 * SetBaseUrl is called.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public class LiveConfiguration : BaseConfiguration
    {
        private string _baseUrl;

        public override string BaseUrl => _baseUrl;
        public override string VersionVariantString => "";
        public override string ShortVersionVariantString => "";
        public override bool IsDevAreaVisible => false;
        public override string MetaServerUrl => "https://$-meta.company.example/";

        public override void SetBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
        }
    }
}
