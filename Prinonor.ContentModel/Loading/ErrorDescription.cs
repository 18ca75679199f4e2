using System;

namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Describes an error that occurred while loading, for the given purpose.
    /// </summary>
    public class ErrorDescription
    {
        public Exception Exception { get; }
        public string Purpose { get; }
        public string Message { get; }

        /// <summary>
        /// Values are stored as given and are not checked, so any of them may be null.
        /// </summary>
        public ErrorDescription(Exception exception, string purpose, string message)
        {
            Exception = exception;
            Purpose = purpose;
            Message = message;
        }
    }
}
