/*
 * Status constraints that accept every transition between any two statuses, including from a
 * status to itself. Only resolving a status name against the valid set can still fail.
 */
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class AllowAllTransitionsSynchronizableStatusConstraints : BaseSynchronizableStatusConstraints
    {
        /// <summary>
        /// Copies the sequence into a new set, and the base constructor then checks that set for
        /// null elements.
        /// </summary>
        public AllowAllTransitionsSynchronizableStatusConstraints(IEnumerable<SynchronizableStatus> validStatus) : base(new HashSet<SynchronizableStatus>(validStatus))
        {
        }

        public AllowAllTransitionsSynchronizableStatusConstraints(ISet<SynchronizableStatus> validStatus) : base(validStatus)
        {
        }

        public override bool IsTransitionToStatusValid(SynchronizableStatus currentStatus, SynchronizableStatus newStatus)
        {
            return true;
        }
    }
}
