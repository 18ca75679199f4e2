/*
 * Fluent extension methods that build an HttpClient step by step. They configure a handler, chain
 * it inside DelegatingHandlers and wrap the chain in an HttpClient. They then set the base
 * address, timeout and default headers, and finally wrap the client in a JsonHttpClient. Each
 * method changes and returns the object it was given, so the calls chain.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Prinonor.Common.Net.Http;

namespace Prinonor.Common.Extensions
{
    /// <summary>
    /// Fluent building of http clients: handler chain, base address, timeout and default headers.
    /// </summary>
    public static class HttpClientExtensions
    {
        public static HttpClientHandler WithDefaultSettings(this HttpClientHandler handler)
        {
            handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return handler;
        }

        /// <summary>
        /// Returns the outer handler so wrapping can continue from it:
        /// handler.AsInnerHandlerFor(a).AsInnerHandlerFor(b) yields b, then a, then handler, with b
        /// seeing each request first.
        /// </summary>
        public static T AsInnerHandlerFor<T>(this HttpMessageHandler inner, T outer) where T : DelegatingHandler
        {
            outer.InnerHandler = inner;
            return outer;
        }

        public static HttpClient ToHttpClient(this HttpMessageHandler handler)
        {
            return new HttpClient(handler);
        }

        /// <summary>
        /// Sets the base address; it ends with a slash, so that relative request paths are appended to it.
        /// </summary>
        public static HttpClient WithBaseAddress(this HttpClient client, string baseUrl)
        {
            // For example, "api/v1" becomes "api/v1/", so a request path "items" resolves beneath
            // v1 instead of replacing it.
            client.BaseAddress = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
            return client;
        }

        public static HttpClient WithTimeout(this HttpClient client, TimeSpan timeout)
        {
            client.Timeout = timeout;
            return client;
        }

        public static HttpClient WithHeader(this HttpClient client, string key, string value)
        {
            // Removing first makes a repeated call replace the earlier value instead of adding a
            // second one; the value is added without header validation.
            client.DefaultRequestHeaders.Remove(key);
            client.DefaultRequestHeaders.TryAddWithoutValidation(key, value);
            return client;
        }

        public static HttpClient WithAcceptJsonHeader(this HttpClient client)
        {
            // Removing the equal entry first keeps repeated calls from listing application/json
            // twice.
            client.DefaultRequestHeaders.Accept.Remove(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        public static JsonHttpClient ToJsonHttpClient(this HttpClient client)
        {
            return new JsonHttpClient(client: client);
        }
    }
}
