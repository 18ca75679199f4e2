using System;

namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Builds the error description from a given exception.
    /// </summary>
    public interface IErrorDescriptionBuilder
    {
        /// <summary>
        /// Builds the error description for the given exception.
        /// </summary>
        /// <param name="exception">The exception to build the description for.</param>
        /// <param name="purpose">An optional purpose that can be embedded into the returned error description.</param>
        /// <returns>The error description based on the exception was specified.</returns>
        ErrorDescription ErrorDescriptionForException(Exception exception, string purpose);
    }
}
