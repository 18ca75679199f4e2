using System;
using System.Text;

namespace Prinonor.Common.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Die Nachrichten der Exception und all ihrer inneren Exceptions.
        /// </summary>
        public static string CompleteMessage(this Exception exception)
        {
            var sb = new StringBuilder();
            // Example: "IOException: a ---> FormatException: b", outermost first. A null exception
            // gives an empty string.
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (sb.Length > 0) sb.Append(" ---> ");
                sb.Append(e.GetType().Name).Append(": ").Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The messages of the exception and its inner exceptions, then where it was thrown.
        /// </summary>
        public static string GetExceptionMessageForDisplay(this Exception exception)
        {
            // Only the outer exception's stack trace is included. It is null for an exception that
            // was never thrown, which leaves just the messages.
            return exception.CompleteMessage() + Environment.NewLine + exception.StackTrace;
        }
    }
}
