/*
 * Step builder that yields no workers, so it adds no step for any entity type while still meeting
 * the builder interface.
 */
using System.Collections.Generic;
using Prinonor.Common.Streaming;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class NoopEntitySynchronisationStepBuilder : IEntitySynchronizationStepBuilder
    {
        public IEnumerable<EntityWorker> Build<T, Key, Version>(ISynchronizationContext context, Common.Streaming.IStreamedOperation<T> inserter,
            IStreamedEntityDeleter<T, Key> deleter)
            where T : class, ISynchronizable<Key, Version>
            where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
            where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
        {
            // The context, inserter and deleter are ignored, and a fresh empty list is returned on
            // every call.
            return new List<EntityWorker>();
        }
    }
}
