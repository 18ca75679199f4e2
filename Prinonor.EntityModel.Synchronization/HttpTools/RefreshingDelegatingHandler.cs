/*
 * Sends each request with the provider's current authentication and, when the server answers 401,
 * refreshes the token once and resends the same request. The provider holds the shared
 * authentication and supplies the policy, refresh strategy and refresh URL. Refreshes run under an
 * async lock, and the expiry test reads the provider's authentication again inside it, so requests
 * that fail together produce one refresh once the refreshed result has been stored back.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.HttpTools;
using Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Nito.AsyncEx;
using Polly;

namespace Prinonor.EntityModel.Synchronization.HttpTools
{
    public class RefreshingDelegatingHandler : DelegatingHandler
    {
        private readonly IRefreshingDelegatingDataProvider _dataProvider;
        private readonly AsyncPolicy _policy;
        private readonly IRefreshStrategy _refreshStrategy;
        /// <summary>
        /// Async-compatible mutex that lets only one refresh run at a time across concurrent
        /// requests through this handler.
        /// </summary>
        private readonly AsyncLock _mutex = new AsyncLock();

        public RefreshingDelegatingHandler(IRefreshingDelegatingDataProvider dataProvider)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException("dataProvider");
            _policy = dataProvider.Policy;
            _refreshStrategy = dataProvider.RefreshStrategy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var auth = await _dataProvider.GetAuthentication().AnyContext();
            
            var response = await ExecuteSend(request, auth, cancellationToken).AnyContext();

            var isUnauthorized = IsUnauthorized(response.StatusCode);
            if (!isUnauthorized)
            {
                return response;
            }
            
            cancellationToken.ThrowIfCancellationRequested();

            // Forcing the expiry to the minimum makes the expiry test inside RefreshTokenIfExpired
            // fail for this object, so it gets refreshed; if another request has already stored a
            // newer authentication, that one is returned instead.
            if (auth != null)
            {
                auth.AccessTokenExpiryDate = DateTimeOffset.MinValue;
            }

            auth = await RefreshTokenIfExpired(cancellationToken, forceTokenRefresh: false).AnyContext();
            // The 401 response is disposed before the resend, and the second response is returned
            // whatever its status, so there is at most one retry.
            response.Dispose();
            response = await ExecuteSend(request, auth, cancellationToken).AnyContext();

            return response;
        }

        private Task<HttpResponseMessage> ExecuteSend(HttpRequestMessage request, IAuthentication authentication, CancellationToken cancellationToken)
        {
            if ( authentication != null)
            {
                _dataProvider.Authenticate(request, authentication);
            }
            
            // Both the first send and the resend go through the provider's policy.
            return PolicyExtensions.WithAsyncPolicy(() => base.SendAsync(request, cancellationToken), _policy);
        }

        public async Task<IAuthentication> RefreshTokenIfExpired(CancellationToken cancellationToken = default, bool forceTokenRefresh = false)
        {
            Logger.Info($"Locked for Refreshing Authentication");
            using (await _mutex.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                var auth = await _dataProvider.GetAuthentication().AnyContext();
                // A refresh happens when forced or when the remaining lifetime is at most
                // TimeUntilExpirationIn; with a null authentication nothing is refreshed and null
                // is returned.
                if (auth != null && (forceTokenRefresh || !EnoughTimeUntilAccessTokenExpiration(auth)))
                {
                    auth = await RefreshTokenWithMessage(auth, cancellationToken).AnyContext();
                }

                Logger.Info($"Unlocked for Refreshing Authentication");

                return auth;
            }
        }

        private async Task<IAuthentication> RefreshTokenWithMessage(IAuthentication auth, CancellationToken cancellationToken)
        {
            Logger.Info($"Refreshing authentication");
            
            auth = await RefreshToken(auth, cancellationToken).AnyContext();

            // The callback also receives a null result, which the default provider callback
            // stores.
            _dataProvider.OnRefresh.Invoke(auth);
            return auth;
        }
        
        private async Task<IAuthentication> RefreshToken(IAuthentication authentication, CancellationToken cancellationToken)
        {
            IAuthentication refreshedAuthentication;
            try
            {
                var url = await _dataProvider.GetRefreshUrl().AnyContext();
                refreshedAuthentication = await PolicyExtensions.WithAsyncPolicy(() => _refreshStrategy.Authenticate(url, authentication, cancellationToken), _policy).AnyContext();
            }
            catch (Exception ex)
            {
                // Every failure, cancellation included, is logged and rethrown as
                // CouldNotRefreshException with the original as inner exception.
                Logger.Error($"There was an Exception while trying to obtain a new Authentication.");
                Logger.Error(ex.Message);
                throw new CouldNotRefreshException(null, ex);
            }

            if (refreshedAuthentication == null)
            {
                Logger.Warning("The new Authentication was null.");
            }

            return refreshedAuthentication;
        }

        private bool EnoughTimeUntilAccessTokenExpiration(IAuthentication authentication)
        {
            // Example: with an expiry eight minutes away and a five-minute margin, the difference
            // exceeds the margin and no refresh runs; after SendAsync sets the expiry to MinValue,
            // the difference is hugely negative.
            return (authentication.AccessTokenExpiryDate - DateTimeOffset.Now) > _dataProvider.TimeUntilExpirationIn;
        }

        private bool IsAuthorized(HttpStatusCode httpStatusCode)
        {
            return !IsUnauthorized(httpStatusCode);
        }

        private bool IsUnauthorized(HttpStatusCode httpStatusCode)
        {
            // Only 401 counts, so other failures such as 403 are returned without a refresh.
            switch (httpStatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return true;
                default:
                    return false;
            }
        }
    }
}
