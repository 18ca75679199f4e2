/*
 * Like the live configuration, this keeps the base URL only in memory, null until SetBaseUrl is
 * set. Unlike it, the dev area is shown and the version header gets a "qs" suffix.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public class QsConfiguration : BaseConfiguration
    {
        private string _baseUrl;

        public override string BaseUrl => _baseUrl;
        public override string VersionVariantString => "QS Version";
        public override string ShortVersionVariantString => "qs";
        public override bool IsDevAreaVisible => true;
        public override string MetaServerUrl => "https://$-meta.company.example/";

        public override void SetBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
        }
    }
}
