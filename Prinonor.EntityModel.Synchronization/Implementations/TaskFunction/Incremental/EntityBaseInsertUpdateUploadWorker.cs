/*
 * Base for outgoing workers that write entities into local storage through two streamed
 * operations, one for inserts and one for deletions. The constructor resolves two statuses from
 * the constraints for T: the first one with Unmodified semantics and the first one with Deletion
 * semantics. StoreLocalEntity uses these statuses to route each entity to the inserter or the
 * deleter. Finish flushes both streams together. The worker is built as Outgoing, so the executor
 * runs it only for Outgoing or Both runs.
 */
using System.Threading.Tasks;
using Prinonor.Common.Streaming;
using Prinonor.EntityModel.Synchronization.Extensions;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
   public abstract class EntityBaseInsertUpdateUploadWorker<T, Key, Version> : EntityBaseUploadWorker<T, Key, Version> 
      where T : class, ISynchronizable<Key, Version> 
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
      where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
   {
      private readonly IStreamedOperation<T> _inserter;
      private readonly IStreamedOperation<T> _deleter;
      private readonly SynchronizableStatus _okStatus;
      private readonly SynchronizableStatus _deleteStatus;

      protected EntityBaseInsertUpdateUploadWorker(ISynchronizationContext context, IStreamedOperation<T> inserter, IStreamedOperation<T> deleter, SynchronizationSemantics synchronizationSemantics)
         : base(SynchronizationDirection.Outgoing, context, synchronizationSemantics)
      {
         _inserter = inserter;
         _deleter = deleter;
         _okStatus = context.StatusConstraintsCollection.ConstraintsForSynchronizable<T>().EnforceFirstStatusWithSemantics(SynchronizationSemantics.Unmodified);
         _deleteStatus = context.StatusConstraintsCollection.ConstraintsForSynchronizable<T>().EnforceFirstStatusWithSemantics(SynchronizationSemantics.Deletion);
      }

      /// <summary>
      /// Routing: when adapterEntity is null, localEntity is marked with the OK status and
      /// inserted. When adapterEntity carries the delete status, it is deleted. Otherwise
      /// adapterEntity is marked OK and inserted. The status is set on the entity object itself
      /// before the push.
      /// </summary>
      protected Task StoreLocalEntity(T adapterEntity, T localEntity)
      {
         if (ReferenceEquals(adapterEntity, null))
         {
            localEntity.SyncStatus = _okStatus.Identifier;
            return _inserter.Push(localEntity);
         } 
         // Checked before the status is overwritten, since it is set to the OK status below.
         if (adapterEntity.SyncStatus == _deleteStatus.Identifier)
         {
            return _deleter.Push(adapterEntity);
         }

         adapterEntity.SyncStatus = _okStatus.Identifier;
         return _inserter.Push(adapterEntity);
      }
      protected override Task Finish()
      {
         // Both streams are flushed concurrently, and the returned task completes only when both
         // have finished.
         return Task.WhenAll(_inserter.Flush(), _deleter.Flush());
      }
   }
}
