/*
 * Supplies four standard status names, one for each synchronization semantic. Also offers
 * shortcuts that wrap a status set in a constraints collection allowing any transition for every
 * entity type.
 */
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public static class SimpleStatusConstraints
    {
        public const string UnmodifiedStatus = "ok";
        public const string InsertStatus = "insert";
        public const string UpdateStatus = "update";
        public const string DeleteStatus = "delete";

        /// <summary>
        /// The expression body builds a new set on each access, so callers may change the returned
        /// set without affecting anyone else.
        /// </summary>
        public static ISet<SynchronizableStatus> BasicInsertUpdateDeleteStatusSet =>
        new HashSet<SynchronizableStatus>
            {
                new SynchronizableStatus(UnmodifiedStatus, SynchronizationSemantics.Unmodified),
                new SynchronizableStatus(InsertStatus, SynchronizationSemantics.Insertion),
                new SynchronizableStatus(UpdateStatus, SynchronizationSemantics.Update),
                new SynchronizableStatus(DeleteStatus, SynchronizationSemantics.Deletion)
           };

        /// <summary>
        /// Copies the sequence into a set, then delegates to the set overload.
        /// </summary>
        public static SimpleSynchronizableStatusConstraintsCollection AnyTransitionsCollection(IEnumerable<SynchronizableStatus> status) =>
            AnyTransitionsCollection(new HashSet<SynchronizableStatus>(status));

        public static SimpleSynchronizableStatusConstraintsCollection AnyTransitionsCollection(ISet<SynchronizableStatus> status) =>
            new SimpleSynchronizableStatusConstraintsCollection(new AllowAllTransitionsSynchronizableStatusConstraints(status));
    }
}
