/*
 * Exception for persistence failures; each constructor passes its arguments straight to Exception.
 */
using System;

namespace Prinonor.ContentModel.Collections.Diff.Persistency
{
    public class PersistException : Exception
    {
        public PersistException()
        {
        }

        public PersistException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException.
        /// </summary>
        public PersistException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
