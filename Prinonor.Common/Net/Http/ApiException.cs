/*
 * Exception for an http error response, keeping the response and its body text. The message joins
 * the numeric status, reason phrase, request method, request uri and body, for example "404 Not
 * Found: GET" followed by the uri and the content. Build reads the body asynchronously first;
 * without a content object, Content stays null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;

namespace Prinonor.Common.Net.Http
{
    /// <summary>
    /// Eine Http-Antwort mit Fehlerstatus.
    /// </summary>
    public class ApiException : Exception
    {
        public HttpResponseMessage Response { get; }
        public string Content { get; }

        public ApiException(HttpResponseMessage response, string content = null)
            : base($"{(int) response.StatusCode} {response.ReasonPhrase}: {response.RequestMessage?.Method} {response.RequestMessage?.RequestUri} {content}")
        {
            Response = response;
            Content = content;
        }

        public static async Task<ApiException> Build(HttpResponseMessage response)
        {
            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().AnyContext();
            return new ApiException(response, content);
        }
    }
}
