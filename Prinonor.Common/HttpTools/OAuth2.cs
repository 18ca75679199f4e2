/*
 * Exception that carries an HttpResponseMessage together with its message, so a catcher can
 * inspect the response. The second constructor also keeps the causing exception as InnerException.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Nito.AsyncEx;

namespace Prinonor.Common.HttpTools
{
    public class CouldNotRefreshException : Exception
    {
        public HttpResponseMessage Response { get; private set; }

        public CouldNotRefreshException(HttpResponseMessage response, string message = "") : base(message)
        {
            Response = response;
        }

        public CouldNotRefreshException(HttpResponseMessage response, System.Exception inner, string message = "") : base(message, inner)
        {
            Response = response;
        }
    }
}
