/*
 * A delegating handler that logs the start and end of every request it passes on. It keeps
 * process-wide counts of requests started and requests still in flight. When LogHttpTraffic is on,
 * it copies the request before sending and the response after receiving. Each copy carries the
 * body as buffered bytes, so the logged text and the bytes sent or returned match. Values of
 * credential and cookie headers are masked in these logs.
 */
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.Common.Net.Http
{
    public class MonitoringHttpClientHandler : DelegatingHandler
    {
        /// <summary>
        /// Both counters are static and updated with Interlocked, so they count across every
        /// instance and thread.
        /// </summary>
        private static int _running;
        private static int _requestNumber;

        /// <summary>
        /// Header names are compared without regard to case, so "authorization" is masked too.
        /// </summary>
        private static readonly HashSet<string> SensitiveHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Authorization", "Proxy-Authorization", "Cookie", "Set-Cookie"
        };

        /// <summary>
        /// Off by default. When on, each request and response body is read completely into memory.
        /// </summary>
        public bool LogHttpTraffic { get; set; }

        public MonitoringHttpClientHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        { }

        public MonitoringHttpClientHandler() : base() { }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The sequence number ties the start line, the request and response dumps, and the
            // finish line together.
            var requestNumber = Interlocked.Increment(ref _requestNumber);
            var running = Interlocked.Increment(ref _running);
            Logger.Debug($"Starting Http Request #{requestNumber} ({running} running): {request.Method} {request.RequestUri}");

            Exception exception = null;
            HttpResponseMessage response = null;
            try
            {
                if(LogHttpTraffic)
                {
                    // The outgoing request is replaced by its copy. The content has been read for
                    // logging, and the copy holds those same bytes for sending.
                    var tuple = await CopyRequest(request, cancellationToken).ConfigureAwait(false);
                    request = tuple.Item1;
                    LogRequest(requestNumber, request, tuple.Item2);
                }

                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                if(LogHttpTraffic)
                {
                    // The caller receives the copy, whose byte content can still be read after
                    // logging consumed the original.
                    var tuple = await CopyResponse(response, cancellationToken).ConfigureAwait(false);
                    response = tuple.Item1;
                    LogResponse(requestNumber, response, tuple.Item2);
                }

                return response;
            }
            catch(Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                // A request counts as successful only if no exception was thrown and a response
                // exists. A non-success status code still counts as successful here.
                var isSuccessful = (exception == null && response != null);
                var successMessage = isSuccessful ? $"Successfully ({response.StatusCode})" : "Erroneously";
                var failMessage = isSuccessful ? "" : $" ({exception.CompleteMessage()})";
                // The counter is decremented before the finish line is written, so the logged
                // count excludes this request.
                running = Interlocked.Decrement(ref _running);
                Logger.Debug($"{successMessage} finished Http Request #{requestNumber} ({running} running): {request.Method} {request.RequestUri}{failMessage}");
            }
        }

        private async Task<Tuple<HttpRequestMessage, string>> CopyRequest(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string stringContent = null;
            HttpContent contentCopy = null;
            // A request without content gives a null body string, which is logged as an empty
            // line.
            if(request.Content != null)
            {
                stringContent = await request.Content.ReadAsStringAsync().ConfigureAwait(false);
                contentCopy = new ByteArrayContent(await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                CopyHeaders(request.Content.Headers, contentCopy.Headers);
            }

            // The version is copied so the dump and the request actually sent use the same
            // version.
            var requestCopy = new HttpRequestMessage(request.Method, request.RequestUri) { Version = request.Version };
            if(contentCopy != null) requestCopy.Content = contentCopy;
            // Properties is cleared before the original's entries are added, so the copy ends up
            // with exactly the original's set.
            requestCopy.Properties.Clear();

            foreach(var pair in request.Properties)
                requestCopy.Properties.Add(pair);

            CopyHeaders(request.Headers, requestCopy.Headers);
            return new Tuple<HttpRequestMessage, string>(requestCopy, stringContent);
        }

        private void LogRequest(int num, HttpRequestMessage request, string contentString)
        {
            var sb = new StringBuilder();
            sb.Append("REQUEST #").Append(num).AppendLine();
            // Only message headers are dumped here. Content headers such as Content-Type are
            // copied but not logged.
            sb.Append("HTTP/").Append(request.Version).Append(" ").Append(request.Method).Append(" ").Append(request.RequestUri).AppendLine();
            foreach(var header in request.Headers)
            {
                foreach(var value in header.Value)
                    sb.Append(header.Key).Append(": ").AppendLine(HeaderValueForLog(header.Key, value));
            }
            sb.AppendLine();
            sb.AppendLine(contentString);
            Logger.Debug(sb.ToString());
        }

        private async Task<Tuple<HttpResponseMessage, string>> CopyResponse(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The body is read as a string for the log and again as bytes for the copy's content.
            var stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var contentCopy = new ByteArrayContent(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            CopyHeaders(response.Content.Headers, contentCopy.Headers);

            var responseCopy = new HttpResponseMessage(response.StatusCode)
            {
                Content = contentCopy,
                ReasonPhrase = response.ReasonPhrase,
                RequestMessage = response.RequestMessage,
                Version = response.Version
            };
            CopyHeaders(response.Headers, responseCopy.Headers);
            return new Tuple<HttpResponseMessage, string>(responseCopy, stringContent);
        }

        private void LogResponse(int num, HttpResponseMessage response, string contentString)
        {
            var sb = new StringBuilder();
            sb.Append("RESPONSE #").Append(num).AppendLine();
            // The status is written as its number, for example 404, and followed by the reason
            // phrase.
            sb.Append("HTTP/").Append(response.Version).Append(" ").Append((int)response.StatusCode).Append(" ").AppendLine(response.ReasonPhrase);
            foreach(var header in response.Headers)
            {
                foreach(var value in header.Value)
                    sb.Append(header.Key).Append(": ").AppendLine(HeaderValueForLog(header.Key, value));
            }
            sb.AppendLine();
            sb.AppendLine(contentString);
            Logger.Debug(sb.ToString());
        }

        private static string HeaderValueForLog(string key, string value)
        {
            // Returns "***" in place of the value for names in SensitiveHeaders, and the value
            // unchanged otherwise.
            return SensitiveHeaders.Contains(key) ? "***" : value;
        }

        private void CopyHeaders(HttpHeaders source, HttpHeaders target)
        {
            // The target is cleared first, so it ends with exactly the source's headers and no
            // defaults.
            target.Clear();
            foreach(var pair in source)
                target.Add(pair.Key, pair.Value);
        }
    }
}
