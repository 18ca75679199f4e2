/*
 * Abstract base for logging in against the server and logging out locally. The login overloads
 * funnel into one another: user name and password get an empty extra-values dictionary, then go
 * through the identification factory, then are posted to the configured login URL. The reply is
 * parsed as Authentication. Logout clears the active user and then calls two abstract hooks, so
 * subclasses decide how the logout and authentication-changed notifications are published.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace Prinonor.EntityModel.Synchronization.Services.Login
{
    public abstract class LoginService : ILoginService
    {
        protected readonly JsonHttpClient _client;
        protected readonly IAppConfiguration _config;
        protected readonly IUserService _userService;
        protected readonly ILoginIdentificationFactory _loginIdentificationFactory;

        public LoginService(IHttpClientProvider httpClientProvider, IAppConfiguration config, IUserService userService, ILoginIdentificationFactory loginIdentificationFactory)
        {
            if (httpClientProvider == null) throw new ArgumentNullException(nameof(httpClientProvider));
            // A provider whose JsonHttpClient is null fails here at construction, not on the first
            // request. The other three dependencies are stored without null checks.
            _client = httpClientProvider.JsonHttpClient ?? throw new ArgumentNullException("httpClientProvider.JsonHttpClient");
            _config = config;
            _userService = userService;
            _loginIdentificationFactory = loginIdentificationFactory;
        }

        public virtual Task<IAuthentication> Login(string userName, string password)
        {
            // A fresh empty dictionary is passed so the factory is not handed null for the extra
            // values.
            return Login(userName, password, new Dictionary<string, object>());
        }

        public virtual Task<IAuthentication> Login(string userName, string password, Dictionary<string, object> additionalValues)
        {
            if (userName == null) throw new ArgumentNullException(nameof(userName));
            if (password == null) throw new ArgumentNullException(nameof(password));
            // The factory decides which of the user name, password and extra values end up in the
            // posted identification.
            var loginId = _loginIdentificationFactory.Create(userName, password, additionalValues);
            return Login(loginId);
        }

        public virtual async Task<IAuthentication> Login(ILoginIdentification loginId)
        {
            if (loginId == null) throw new ArgumentNullException(nameof(loginId));
            // The reply is parsed into the concrete Authentication class and handed back as
            // IAuthentication.
            return await _client.PostParsed<Authentication>(_config.LoginUrl, loginId);
        }
        
        public virtual async Task Logout()
        {
            // The active user is removed and awaited before either hook runs. Listeners to the
            // events therefore see the user already gone, and the null passed next signals that no
            // authentication is held any more.
            await _userService.RemoveCurrentActiveUser().AnyContext();
            PublishLogoutEvent();
            PublishAuthenticationChangedEvent(null);
        }
        
        /// <summary>
        /// Posts an anonymous object with members username, password and devicename, skipping the
        /// factory and the null checks of the other overloads. T is the type the reply is parsed
        /// into.
        /// </summary>
        public virtual async Task<T> Login<T>(string email, string password, string deviceName, Dictionary<string, object> additionalValues)
        {
            var loginId = new { username = email, password = password, devicename = deviceName };
            return await _client.PostParsed<T>(_config.LoginUrl, loginId);
        }

        protected abstract void PublishLogoutEvent();

        protected abstract void PublishAuthenticationChangedEvent(IAuthentication authentication);
    }
}
