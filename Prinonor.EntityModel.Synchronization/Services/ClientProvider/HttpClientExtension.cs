/*
 * Extension methods that add the app's standard HTTP headers to a whole HttpClient or to a single
 * request: a client-type marker, a version tag, and a bearer token. The version tag joins the app
 * version with the active configuration's short variant string. A further method wraps a message
 * handler in a monitoring handler.
 */
using System.Net.Http;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.Settings;

namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
    public static class HttpClientExtension
    {
        public static HttpClient WithAppHeader(this HttpClient client)
        {
            return client.WithAcceptJsonHeader().WithHeader("IM-ClientType", "app");
        }

        public static HttpClient WithVersionHeader(this HttpClient client, IAppConfiguration appConfiguration, IAppVersionService appVersionService)
        {
            var variantString = appConfiguration.ShortVersionVariantString;
            var versionNumber = appVersionService.GetAppVersion();

            // For example, version "1.2.3" with variant "dev" gives "1.2.3-dev", while the empty
            // variant of the live configuration leaves just "1.2.3".
            var devString = variantString != string.Empty ? "-" + variantString : "";
            return client.WithAcceptJsonHeader().WithHeader("IM-Version", versionNumber + devString);
        }

        public static HttpClient WithAuthorizationHeader(this HttpClient client, Authentication auth)
        {
            return client.WithHeader("Authorization", "Bearer " + auth.AccessToken);
        }

        /// <summary>
        /// The header is removed before it is added, so calling this twice on the same message
        /// replaces the value instead of giving the header two values.
        /// </summary>
        public static HttpRequestMessage WithHeader(this HttpRequestMessage message, string key, string value)
        {
            message.Headers.Remove(key);
            message.Headers.Add(key, value);

            return message;
        }

        public static HttpRequestMessage WithAuthorizationHeader(this HttpRequestMessage message, IAuthentication auth)
        {
            return message.WithHeader("Authorization", "Bearer " + auth.AccessToken);
        }

        /// <summary>
        /// Traffic logging stays off unless the caller asks for it.
        /// </summary>
        public static MonitoringHttpClientHandler AsInnerHandlerForMonitoringHandler(this HttpMessageHandler inner,
            bool withHttpTrafficLogging = false)
        {
            return new MonitoringHttpClientHandler(inner) { LogHttpTraffic = withHttpTrafficLogging };
        }
    }
}
