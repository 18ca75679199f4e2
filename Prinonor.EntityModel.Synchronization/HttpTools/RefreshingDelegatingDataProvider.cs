/*
 * Keeps the current authentication in memory and gives the refresh handler its refresh URL, retry
 * policy, expiry margin, refresh strategy and a callback for refreshed credentials. By default a
 * refresh result is written back into the same field that GetAuthentication reads, so the next
 * request picks it up.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Humanizer;
using Prinonor.Common;
using Prinonor.Common.HttpTools;
using Prinonor.Common.Util;
using Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Polly;

namespace Prinonor.EntityModel.Synchronization.HttpTools
{
    public class RefreshingDelegatingDataProvider : IRefreshingDelegatingDataProvider
    {
        private IAuthentication _authentication;
        private readonly IAppConfiguration _appConfig;
        private Action<IAuthentication> _onRefresh;
        /// <summary>
        /// No-op by default, so sends and refreshes run without retries unless another policy is
        /// assigned.
        /// </summary>
        private AsyncPolicy _policy = Polly.Policy.NoOpAsync();

        /// <summary>
        /// A token whose remaining lifetime is not above this margin is refreshed; with five
        /// minutes, a token expiring in three minutes is refreshed.
        /// </summary>
        public TimeSpan TimeUntilExpirationIn { get; set; } = 5.Minutes();

        public RefreshingDelegatingDataProvider(IAppConfiguration appConfig, IRefreshStrategy refreshStrategy)
        {
            RefreshStrategy = refreshStrategy ?? throw new ArgumentNullException("refreshStrategy");
            _appConfig = appConfig;
        }
        public AsyncPolicy Policy { get => _policy; set => _policy = value ?? throw new ArgumentNullException(nameof(value));}

        public string RefreshURL => UrlPath.Combine(_appConfig.BaseUrl, _appConfig.RefreshUrl);

        /// <summary>
        /// Assigning a custom callback replaces the default store, so a refreshed authentication
        /// reaches GetAuthentication only if that callback passes it on, for example through
        /// SetAuthentication.
        /// </summary>
        public Action<IAuthentication> OnRefresh { get => _onRefresh ?? OnRefreshedAuthentication; set => _onRefresh = value ?? throw new ArgumentNullException(nameof(value)); }

        public IRefreshStrategy RefreshStrategy { get; }

        private void OnRefreshedAuthentication(IAuthentication auth)
        {
            _authentication = auth;
        }

        public Task<string> GetRefreshUrl() => Task.FromResult(RefreshURL);

        public Task<IAuthentication> GetAuthentication() => Task.FromResult(_authentication);

        public void SetAuthentication(IAuthentication auth) => _authentication = auth;

        public void Authenticate(HttpRequestMessage request, IAuthentication authentication)
        {
            request.WithAuthorizationHeader(authentication);
        }
    }
}
