/*
 * Lazily creates one HttpClient and one JsonHttpClient per provider instance, with the JSON client
 * built on that same HttpClient. Lazy<T> in its default thread-safe mode runs each factory once.
 */
using System;
using System.Net.Http;
using Prinonor.Common.Net.Http;

namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
  public abstract class HttpClientProviderService : IHttpClientProviderService
  {
    readonly Lazy<HttpClient> _httpClient;
    readonly Lazy<JsonHttpClient> _jsonHttpClient;

    protected abstract HttpClient CreateHttpClient();
    protected abstract JsonHttpClient CreateJsonHttpClient(HttpClient client);

    protected HttpClientProviderService()
    {
      // The factories are deferred, so the abstract overrides run on first property access rather
      // than during base construction, when derived-class fields are still unassigned.
      _httpClient = new Lazy<HttpClient>(CreateHttpClient);
      // Reading JsonHttpClient first also forces the HttpClient to be created.
      _jsonHttpClient = new Lazy<JsonHttpClient>(() => CreateJsonHttpClient(_httpClient.Value));
    }

    public HttpClient HttpClient => _httpClient.Value;
    public JsonHttpClient JsonHttpClient => _jsonHttpClient.Value;
  }
}
