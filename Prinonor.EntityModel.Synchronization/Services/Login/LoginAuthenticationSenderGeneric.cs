/*
 * Posts a login identification as JSON to the login URL from the configuration and parses the
 * reply into an authentication type chosen by each caller. The HTTP client and configuration are
 * given once to the constructor and reused by every call.
 */
using System.Threading.Tasks;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace Prinonor.EntityModel.Synchronization.Services.Login
{
    public class LoginAuthenticationSenderGeneric<T>
        where  T : IAuthentication
    {
        private readonly JsonHttpClient _client;
        private readonly IAppConfiguration _config;

        public LoginAuthenticationSenderGeneric(JsonHttpClient jsonHttpClient, IAppConfiguration config)
        {
            _client = jsonHttpClient;
            _config = config;
        }

        /// <summary>
        /// TPost picks the type the response body is parsed into. LoginUrl is read from the
        /// configuration on each call, not cached.
        /// </summary>
        public Task<TPost> Post<TPost>(ILoginIdentification identification)
            where TPost : IAuthentication
        {
            return _client.PostParsed<TPost>(_config.LoginUrl, identification);
        }
    }
}
