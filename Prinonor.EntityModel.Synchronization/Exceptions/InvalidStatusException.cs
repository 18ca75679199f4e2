/*
 * Raised by SyncStateEntityRepository when inserting an entity that already has a status, or on an
 * unhandled transition result.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Exceptions
{
    public class InvalidStatusException : Exception
    {
        public InvalidStatusException()
        {
        }

        public InvalidStatusException(string message) : base(message)
        {
        }

        public InvalidStatusException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
