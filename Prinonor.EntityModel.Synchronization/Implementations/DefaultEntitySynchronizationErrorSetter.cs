/*
 * Records a synchronization failure by copying the exception's message into the entity's
 * SyncError, and returns true to report that the error was set.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class DefaultEntitySynchronizationErrorSetter : IEntitySynchronizationErrorSetter
    {
        public bool SetSynchronizationError(ISynchronizable entity, Exception exception)
        {
            entity.SyncError = exception.Message;

            return true;
        }
    }
}
