/*
 * Exposes two read-only clients, a plain HttpClient and a JsonHttpClient, for making requests.
 */
using System.Net.Http;
using Prinonor.Common.Net.Http;

namespace Prinonor.EntityModel.Synchronization.Services.ClientProvider
{
    public interface IHttpClientProviderService
    {
        HttpClient HttpClient { get; }
        JsonHttpClient JsonHttpClient { get; }
    }
}
