/*
 * Status constraints with a fixed transition table over synchronization semantics. An inserted
 * entity becomes unmodified, an unmodified one can be updated or deleted, and an updated one can
 * become unmodified again or be deleted. Every other pair is rejected, including staying in the
 * same semantic and any move out of Deletion.
 */
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class DefaultTransitionsSynchronizableStatusConstraints : BaseSynchronizableStatusConstraints
    {
        private readonly ISet<SyncTransitionTuple> AllowedTransitions = new HashSet<SyncTransitionTuple>
        {
            new SyncTransitionTuple(SynchronizationSemantics.Insertion, SynchronizationSemantics.Unmodified),
            new SyncTransitionTuple(SynchronizationSemantics.Unmodified, SynchronizationSemantics.Update),
            new SyncTransitionTuple(SynchronizationSemantics.Unmodified, SynchronizationSemantics.Deletion),
            new SyncTransitionTuple(SynchronizationSemantics.Update, SynchronizationSemantics.Unmodified),
            new SyncTransitionTuple(SynchronizationSemantics.Update, SynchronizationSemantics.Deletion)
        };

        public DefaultTransitionsSynchronizableStatusConstraints(IEnumerable<SynchronizableStatus> validStatus) :
            base(new HashSet<SynchronizableStatus>(validStatus))
        {
        }

        public DefaultTransitionsSynchronizableStatusConstraints(ISet<SynchronizableStatus> validStatus) :
            base(validStatus)
        {
        }

        public override bool IsTransitionToStatusValid(SynchronizableStatus currentStatus,
            SynchronizableStatus newStatus)
        {
            // Only the semantics are compared. With the basic status set, "update"→"delete"
            // becomes Update→Deletion and passes, while "insert"→"delete" becomes
            // Insertion→Deletion and fails.
            return AllowedTransitions.Contains(new SyncTransitionTuple(currentStatus.Semantic, newStatus.Semantic));
        }
    }
}
