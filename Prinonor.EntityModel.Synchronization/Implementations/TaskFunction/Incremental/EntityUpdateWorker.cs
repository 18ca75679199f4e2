/*
 * Uploads entities whose status has Update semantics and counts each success as an update. It
 * mirrors the insert worker, except that the adapter's Update is called; the entity it returns is
 * passed with the local one to StoreLocalEntity.
 */
using System;
using Prinonor.Common.Streaming;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Stats;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public class EntityUpdateWorker<T, Key, Version> : EntityBaseInsertUpdateUploadWorker<T, Key, Version>
                                                      where T : class, ISynchronizable<Key, Version>
                                                      where Key : IComparable,
                                                              IComparable<Key>,
                                                              IEquatable<Key>
                                                      where Version : IComparable,
                                                              IComparable<Version>,
                                                              IEquatable<Version>
    {
        public EntityUpdateWorker(
            ISynchronizationContext context,
            IStreamedOperation<T> inserter,
            IStreamedOperation<T> deleter) : base(context, inserter, deleter, SynchronizationSemantics.Update)

        { }

        protected override void MarkStatistic(IEntitySynchronizationStatistic statistics)
        {
            statistics.AddUpdated(1);
        }

        protected override async Task UploadChange(T item, IRemoteAdapter<T, Key, Version> adapter, CancellationToken ct)
        {
            // If Update or StoreLocalEntity throws, the upload loop records the failure, applies
            // the error to the entity and does not count it.
            T updatedEntity = await adapter.Update(item, ct).AnyContext();
            await StoreLocalEntity(updatedEntity, item).AnyContext();
        }
    }
}
