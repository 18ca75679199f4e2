/*
 * Keeps a refreshing data provider supplied with the current authentication. The constructor
 * installs OnRefresh as the provider's refresh callback, so every refreshed authentication is set
 * on the provider and then passed to the user service, while subclasses call OnNewAuth to push a
 * new login.
 */
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.HttpTools;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace Prinonor.EntityModel.Synchronization.Auth
{
    public class AuthenticationMessenger
    {
        protected readonly IRefreshingDelegatingDataProvider _refreshingDataProvider;
        private readonly IUserService _userService;

        public AuthenticationMessenger(IRefreshingDelegatingDataProvider refreshingDataProvider, IUserService userService)
        {
            _refreshingDataProvider = refreshingDataProvider;
            // This is a plain assignment, so it replaces any callback the provider already had.
            refreshingDataProvider.OnRefresh = OnRefresh;
            _userService = userService;
        }

        protected void OnNewAuth(IAuthentication authentication)
        {
            if (authentication == null)
            {
                return;
            }

            _refreshingDataProvider.SetAuthentication(authentication);

        }

        private void OnRefresh(IAuthentication obj)
        {
            _refreshingDataProvider.SetAuthentication(obj);
            _userService.SetCurrentUser(obj).FireAndForget();
        }
    }
}
