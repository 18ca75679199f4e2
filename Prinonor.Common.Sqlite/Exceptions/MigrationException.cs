/*
 * Exception with a message and an optional cause, for migration failures.
 */
using System;

namespace Prinonor.Common.Sqlite.Exceptions
{
    public class MigrationException : Exception
    {
        public MigrationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
