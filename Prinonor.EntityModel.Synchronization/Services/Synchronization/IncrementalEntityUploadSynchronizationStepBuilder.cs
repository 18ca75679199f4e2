/*
 * Builds the work for upload-direction incremental synchronization of one entity type. Build asks
 * the shared incremental builder for an insert, an update and a deletion worker and returns them
 * in that order. All three get the same context, inserter and deleter, so they share the caller's
 * streamed operations.
 */
using Prinonor.Common;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    internal class IncrementalEntityUploadSynchronisationStepBuilder : IEntitySynchronizationStepBuilder
    {
        private readonly IncrementalEntitySynchronisationStepBuilder _incrementalStepBuilder;
        internal IncrementalEntityUploadSynchronisationStepBuilder(IncrementalEntitySynchronisationStepBuilder incrementalStepBuilder)
        {
            _incrementalStepBuilder = incrementalStepBuilder.NotNull(nameof(incrementalStepBuilder));
        }

        public IEnumerable<EntityWorker> Build<T, Key, Version>(ISynchronizationContext context, Common.Streaming.IStreamedOperation<T> inserter,
            IStreamedEntityDeleter<T, Key> deleter)
            where T : class, ISynchronizable<Key, Version>
            where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
            where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
        {
            // A new list is made on each call, and this builder keeps no list between builds.
            return new List<EntityWorker>
            {
                _incrementalStepBuilder.InsertWorker<T, Key, Version>(context, inserter, deleter),
                _incrementalStepBuilder.UpdateWorker<T, Key, Version>(context, inserter, deleter),
                _incrementalStepBuilder.DeletionWorker<T, Key, Version>(context, inserter, deleter)
            };
        }
    }
}
