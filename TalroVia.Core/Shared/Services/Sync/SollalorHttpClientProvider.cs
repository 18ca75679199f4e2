/*
 * Supplies the HTTP clients that sync uses: a plain HttpClient set up for the configured API base
 * URL, and a JSON client that wraps it.
 */
using System;
using System.Net.Http;
using Humanizer;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace TalroVia.Core.Shared.Services.Sync;

public class SollalorHttpClientProvider : HttpClientProviderService, IHttpClientProvider
{
    private readonly IAppConfiguration _appConfiguration;

    public SollalorHttpClientProvider(IAppConfiguration appConfiguration)
    {
        // A null configuration fails at construction rather than later when the first client is
        // built.
        _appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));
    }

    protected override HttpClient CreateHttpClient()
    {
        var baseUrl = _appConfiguration.BaseUrl;
        var appName = $"TalroVia 0.1";

        // The client uses the handler's default settings, a three-minute timeout, a fixed
        // User-Agent string and the app header on every request.
        return new HttpClientHandler()
            .WithDefaultSettings()
            .ToHttpClient()
            .WithBaseAddress(baseUrl)
            .WithTimeout(3.Minutes())
            .WithHeader("User-Agent", appName)
            .WithAppHeader();
    }

    protected override JsonHttpClient CreateJsonHttpClient(HttpClient client)
    {
        return client.ToJsonHttpClient();
    }
}
