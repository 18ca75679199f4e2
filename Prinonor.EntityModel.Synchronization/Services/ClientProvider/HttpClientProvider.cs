/*
 * Builds the HTTP client used for synchronization. A default-configured HttpClientHandler is
 * wrapped as the inner handler of the token-refreshing handler. The result is bound to the
 * configured base URL, with a one-minute timeout and with version and app headers. The JSON client
 * wraps that same HttpClient, and the base class creates each client lazily.
 */
using System;
using Humanizer;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Util;
using Prinonor.EntityModel.Synchronization.HttpTools;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.Settings;
using Newtonsoft.Json;
using System.Net.Http;

namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
  public class HttpClientProvider : HttpClientProviderService, IHttpClientProvider
  {
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAppVersionService _appVersionService;
    private readonly IRefreshingDelegatingDataProvider _tokenRefreshHandler;
    private readonly RefreshingDelegatingHandler _tokenHandler;

    public HttpClientProvider(
      IAppConfiguration appConfiguration,
      IRefreshingDelegatingDataProvider tokenRefreshHandler,
      RefreshingDelegatingHandler tokenHandler,
      IAppVersionService appVersionService
    )
    {
      // Only the configuration and the refresh data provider are null-checked here; the token
      // handler and the version service are stored as given.
      _appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));
      _tokenRefreshHandler = tokenRefreshHandler ?? throw new ArgumentNullException(nameof(tokenRefreshHandler));
      _tokenHandler = tokenHandler;
      _appVersionService = appVersionService;
    }
      

    protected override HttpClient CreateHttpClient()
    {
      // Each request passes through _tokenHandler first, which then delegates to the
      // HttpClientHandler that performs the network call.
      return new HttpClientHandler()
        .WithDefaultSettings()
        .AsInnerHandlerFor(_tokenHandler)
        .ToHttpClient()
        .WithBaseAddress(_appConfiguration.BaseUrl)
        .WithTimeout(1.Minutes())
        .WithVersionHeader(_appConfiguration, _appVersionService)
        .WithAppHeader();
    }

    protected override JsonHttpClient CreateJsonHttpClient(HttpClient client) =>
        client.ToJsonHttpClient();
  }
}
