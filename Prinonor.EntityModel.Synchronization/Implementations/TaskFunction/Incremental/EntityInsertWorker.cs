/*
 * Uploads entities whose status has Insertion semantics and counts each success as an insert. The
 * remote adapter inserts the local entity and returns an entity. That result is passed, with the
 * local original, to the base class's StoreLocalEntity, which was given the inserter and deleter
 * at construction.
 */
using System;
using Prinonor.Common.Streaming;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Stats;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public class EntityInsertWorker<T, Key, Version> : EntityBaseInsertUpdateUploadWorker<T, Key, Version>
                                                    where T : class, 
                                                        ISynchronizable<Key, Version>
                                                    where Key : IComparable, 
                                                        IComparable<Key>, 
                                                        IEquatable<Key>
                                                    where Version : IComparable, 
                                                        IComparable<Version>, 
                                                        IEquatable<Version>
    {
        public EntityInsertWorker(
            ISynchronizationContext context,
            IStreamedOperation<T> inserter,
            IStreamedOperation<T> deleter) : base(
                context,
                inserter,
                deleter, SynchronizationSemantics.Insertion)
        { }

        protected override void MarkStatistic(IEntitySynchronizationStatistic statistics)
        {
            statistics.AddInserted(1);
        }

        protected override async Task UploadChange(T item, IRemoteAdapter<T, Key, Version> adapter, CancellationToken ct)
        {
            // The adapter's returned entity goes in as the first argument and the local original
            // as the second. An exception from either call makes the upload loop skip
            // MarkStatistic for this item.
            T insertedEntity = await adapter.Insert(item, ct).AnyContext();
            await StoreLocalEntity(insertedEntity, item).AnyContext();
        }
    }
}
