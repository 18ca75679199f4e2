/*
 * Runs the outgoing step with Deletion semantics, deleting locally flagged entities on the remote
 * side. For each entity, the result of the adapter's Delete decides whether the entity is also
 * pushed to the streamed deleter. Finish flushes that deleter once, after every entity has been
 * handled.
 */
using System;
using Prinonor.Common.Streaming;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Stats;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public class EntityDeletionWorker<T, Key, Version> : EntityBaseUploadWorker<T, Key, Version>
                                                    where T : class, 
                                                        ISynchronizable<Key, Version>
                                                    where Key : IComparable, 
                                                        IComparable<Key>, 
                                                        IEquatable<Key>
                                                    where Version : IComparable, 
                                                        IComparable<Version>, 
                                                        IEquatable<Version>
    {
        private readonly IStreamedOperation<T> _deleter;

        public EntityDeletionWorker(
            ISynchronizationContext context,
            IStreamedOperation<T> deleter) 
            : base(SynchronizationDirection.Outgoing, context, SynchronizationSemantics.Deletion)
        {
            _deleter = deleter;
        }

        protected override async Task UploadChange(T item, IRemoteAdapter<T, Key, Version> adapter, CancellationToken ct)
        {
            // Only a true result pushes the entity. On false nothing is pushed, yet the base loop
            // still calls MarkStatistic because no exception was thrown.
            if (await adapter.Delete(item, ct).AnyContext())
            {
                await _deleter.Push(item).AnyContext();
            }
        }

        protected override Task Finish()
        {
            return _deleter.Flush();
        }

        protected override void MarkStatistic(IEntitySynchronizationStatistic statistics)
        {
            // Counts one deletion for each entity whose UploadChange did not throw.
            statistics.AddDeleted(1);
        }
    }
}
