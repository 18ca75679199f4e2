/*
 * Error setter that leaves the entity untouched and returns false, telling the caller that no
 * synchronization error was recorded.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class NoopEntitySynchronizationErrorSetter : IEntitySynchronizationErrorSetter
    {
        public bool SetSynchronizationError(ISynchronizable entity, Exception exception)
        {
            // Does nothing
            return false;
        }
    }
}
