/*
 * Exception type with only the three standard Exception constructors and no extra state. Its own
 * type lets handlers single out synchronization configuration problems.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Exceptions
{
    public class SynchronizationConfigurationException : Exception
    {
        public SynchronizationConfigurationException()
        {
        }

        public SynchronizationConfigurationException(string message) : base(message)
        {
        }

        public SynchronizationConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
