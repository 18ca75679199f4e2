/*
 * Client that sends GET, POST, PUT and DELETE requests, writes object payloads with JsonContent,
 * and reads JSON bodies back with the same serializer. Every public overload without a token
 * forwards CancellationToken.None to its token-taking partner. Any non-success status is turned
 * into an exception from ApiException.Build. Only successful responses are returned, and only
 * their bodies are deserialized. POST and PUT send their requests through private helpers that
 * share this status check.
 */
using Prinonor.Common.Extensions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.Common.Net.Http
{
    public class JsonHttpClient : IJsonHttpClient
    {
        public JsonSerializer Serializer { get; }
        public HttpClient Client { get; }

        /// <summary>
        /// Defaults: a serializer that leaves out null properties and writes compact JSON, and a
        /// new HttpClient. When either argument is supplied, it is used as given.
        /// </summary>
        public JsonHttpClient(JsonSerializer serializer = null, HttpClient client = null)
        {
            Serializer = serializer ?? new JsonSerializer { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.None };
            Client = client ?? new HttpClient();
        }

        public Task<Stream> Get(string uri) { return Get(uri, CancellationToken.None); }
        public async Task<Stream> Get(string uri, CancellationToken ct)
        {
            var response = await Client.GetAsync(uri, ct).AnyContext();
            // On success, the body stream is returned to the caller, who owns it from then on.
            if(response.IsSuccessStatusCode)
                return await response.Content.ReadAsStreamAsync().AnyContext();

            throw await ApiException.Build(response).AnyContext();
        }
        public Task<T> GetParsed<T>(string uri) { return GetParsed<T>(uri, CancellationToken.None); }
        public async Task<T> GetParsed<T>(string uri, CancellationToken ct)
        {
            // Get has already checked the status, so only successful bodies are parsed.
            // Deserialize disposes the stream.
            var stream = await Get(uri, ct).AnyContext();
            return Deserialize<T>(stream);
        }

        public Task<HttpResponseMessage> PostString(string uri, string body) { return PostString(uri, body, CancellationToken.None); }
        public Task<HttpResponseMessage> PostString(string uri, string body, CancellationToken ct)
        {
            // StringContent sends the body as given, with its own default text content type rather
            // than application/json.
            var content = new StringContent(body);
            return PostContent(uri, content, ct);
        }

        public Task<HttpResponseMessage> Post(string uri, object payload)
        {
            return Post(uri, payload, CancellationToken.None);
        }
        public Task<HttpResponseMessage> Post(string uri, object payload, CancellationToken ct)
        {
            var content = new JsonContent(Serializer, payload);
            return PostContent(uri, content, ct);
        }
        public Task<T> PostParsed<T>(string uri, object payload) { return PostParsed<T>(uri, payload, CancellationToken.None); }
        public async Task<T> PostParsed<T>(string uri, object payload, CancellationToken ct)
        {
            // Post throws on any non-success status, so this point is reached only with a
            // successful response.
            var response = await Post(uri, payload, ct).AnyContext();
            var stream = await response.Content.ReadAsStreamAsync().AnyContext();
            return Deserialize<T>(stream);
        }

        /// <summary>
        /// Shared by PostString and Post so both overloads handle failures the same way.
        /// </summary>
        private async Task<HttpResponseMessage> PostContent(string uri, HttpContent content, CancellationToken ct)
        {

            var response = await Client.PostAsync(uri, content, ct).AnyContext();
            if(!response.IsSuccessStatusCode)
                throw await ApiException.Build(response).AnyContext();

            return response;
        }

        public Task<HttpResponseMessage> PutString(string uri, string body) { return PutString(uri, body, CancellationToken.None); }
        public Task<HttpResponseMessage> PutString(string uri, string body, CancellationToken ct)
        {
            var content = new StringContent(body);
            return PutContent(uri, content, ct);
        }

        public Task<HttpResponseMessage> Put(string uri, object payload)
        {
            return Put(uri, payload, CancellationToken.None);
        }
        public Task<HttpResponseMessage> Put(string uri, object payload, CancellationToken ct)
        {
            var content = new JsonContent(Serializer, payload);
            return PutContent(uri, content, ct);
        }
        public Task<T> PutParsed<T>(string uri, object payload) { return PutParsed<T>(uri, payload, CancellationToken.None); }
        public async Task<T> PutParsed<T>(string uri, object payload, CancellationToken ct)
        {
            var response = await Put(uri, payload, ct).AnyContext();
            var stream = await response.Content.ReadAsStreamAsync().AnyContext();
            return Deserialize<T>(stream);
        }

        /// <summary>
        /// The PUT counterpart of PostContent, with the same success check.
        /// </summary>
        private async Task<HttpResponseMessage> PutContent(string uri, HttpContent content, CancellationToken ct)
        {

            var response = await Client.PutAsync(uri, content, ct).AnyContext();
            if(!response.IsSuccessStatusCode)
                throw await ApiException.Build(response).AnyContext();

            return response;
        }

        public Task<HttpResponseMessage> Delete(string uri) { return Delete(uri, CancellationToken.None); }
        /// <summary>
        /// The check is inline here because DELETE has no content to pass along.
        /// </summary>
        public async Task<HttpResponseMessage> Delete(string uri, CancellationToken ct)
        {
            var response = await Client.DeleteAsync(uri, ct).AnyContext();
            if(!response.IsSuccessStatusCode)
                throw await ApiException.Build(response).AnyContext();

            return response;
        }

        /// <summary>
        /// Disposing the stream here closes the body that Get or the Parsed methods handed over.
        /// </summary>
        private T Deserialize<T>(Stream stream)
        {
            using(stream)
            using(var reader = new StreamReader(stream))
            using(var jsonReader = new JsonTextReader(reader))
            {
                return Serializer.Deserialize<T>(jsonReader);
            }
        }
    }
}
