/*
 * Exception with a message and its cause, for a full disk.
 */
using System;

namespace Prinonor.EntityModel.Sqlite.Exceptions
{
    public class DiskFullException : Exception
    {
        public DiskFullException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
