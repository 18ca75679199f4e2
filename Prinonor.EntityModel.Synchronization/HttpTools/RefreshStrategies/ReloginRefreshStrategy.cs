/*
 * A refresh strategy built from a navigation service and a refresh-token strategy. As written,
 * Authenticate passes the url, the authentication and the token unchanged to the refresh-token
 * strategy and returns its result.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Login;
using MvvmCross.Navigation;

namespace Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies
{
    public class ReloginRefreshStrategy : IRefreshStrategy
    {
        private readonly RefreshTokenRefreshStrategy _automaticRefresher;
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public ReloginRefreshStrategy(IMvxNavigationService navigationService, RefreshTokenRefreshStrategy automaticRefresher)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _automaticRefresher = automaticRefresher ?? throw new ArgumentNullException(nameof(automaticRefresher));
        }
        
        /// <summary>
        /// Whatever the inner strategy returns or throws reaches the caller unchanged.
        /// </summary>
        public async Task<IAuthentication> Authenticate(string url, IAuthentication auth,
            CancellationToken cancellationToken)
        {
            return await _automaticRefresher.Authenticate(url, auth, cancellationToken).AnyContext();
        }
    }
}
