/*
 * Exchanges a refresh token for a new authentication by posting it as JSON to a refresh URL and
 * parsing the reply into an Authentication.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies
{
    public class RefreshTokenRefreshStrategy : IRefreshStrategy
    {
        private readonly HttpClient _httpClient;
        private readonly JsonHttpClient _jsonClient;

        /// <summary>
        /// Each read builds a new strategy with its own HttpClient, so a caller that wants one
        /// shared client must keep the returned instance.
        /// </summary>
        public static RefreshTokenRefreshStrategy Default => new RefreshTokenRefreshStrategy(
            new HttpClientHandler()
                .WithDefaultSettings()
                .ToHttpClient()
                .WithAppHeader()
        );
        
        public RefreshTokenRefreshStrategy(HttpClient client)
        {
            _httpClient = client ?? throw new ArgumentNullException("client");
            _jsonClient = new JsonHttpClient(null, _httpClient);
        }

        public async Task<IAuthentication> Authenticate(String url, IAuthentication auth, CancellationToken cancellationToken)
        {
            SimpleContracts.NotNull(url);
            SimpleContracts.NotNull(auth);

            // Only the refresh token of the current authentication is sent, so the request body is
            // a JSON object with a single refresh_token field.
            var refreshToken = new RefreshToken{ AuthRefreshToken = auth.RefreshToken };
            
            return await _jsonClient.PostParsed<Authentication>(url, refreshToken, cancellationToken);
        }
    }
}
