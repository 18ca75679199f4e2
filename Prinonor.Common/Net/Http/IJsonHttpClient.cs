/*
 * Contract for an HTTP client that turns typed payloads into requests and can hand back response
 * bodies as raw streams or as deserialized values.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.Common.Net.Http
{
    public interface IJsonHttpClient
    {
        /// <summary>
        /// Each operation comes in two forms, one without a CancellationToken and one with it.
        /// </summary>
        Task<Stream> Get(string uri);
        Task<Stream> Get(string uri, CancellationToken ct);
        /// <summary>
        /// The Parsed methods return the response body deserialized into T instead of returning the
        /// raw response.
        /// </summary>
        Task<T> GetParsed<T>(string uri);
        Task<T> GetParsed<T>(string uri, CancellationToken ct);

        /// <summary>
        /// The String methods send the body text exactly as given. The object overloads take a
        /// payload to be serialized.
        /// </summary>
        Task<HttpResponseMessage> PostString(string uri, string body);
        Task<HttpResponseMessage> PostString(string uri, string body, CancellationToken ct);
        Task<HttpResponseMessage> Post(string uri, object payload);
        Task<HttpResponseMessage> Post(string uri, object payload, CancellationToken ct);
        Task<T> PostParsed<T>(string uri, object payload);
        Task<T> PostParsed<T>(string uri, object payload, CancellationToken ct);

        Task<HttpResponseMessage> PutString(string uri, string body);
        Task<HttpResponseMessage> PutString(string uri, string body, CancellationToken ct);
        Task<HttpResponseMessage> Put(string uri, object payload);
        Task<HttpResponseMessage> Put(string uri, object payload, CancellationToken ct);
        Task<T> PutParsed<T>(string uri, object payload);
        Task<T> PutParsed<T>(string uri, object payload, CancellationToken ct);

        /// <summary>
        /// Delete sends no body and returns the whole response message.
        /// </summary>
        Task<HttpResponseMessage> Delete(string uri);
        Task<HttpResponseMessage> Delete(string uri, CancellationToken ct);
    }
}
