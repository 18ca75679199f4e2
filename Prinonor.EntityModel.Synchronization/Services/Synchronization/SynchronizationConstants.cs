/*
 * Holds the four status strings and a constraint collection that maps insert, update, delete and
 * ok to their synchronization semantics with default transitions.
 */
using Prinonor.EntityModel.Synchronization.Implementations;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public static class SynchronizationConstants
    {
        public const string StatusInsert = "insert";
        public const string StatusUpdate = "update";
        public const string StatusDelete = "delete";
        public const string StatusOk = "ok";

        /// <summary>
        /// Because this property is expression-bodied, each read builds a new collection, so two
        /// reads give two different instances.
        /// </summary>
        public static ISynchronizableStatusConstraintsCollection StatusConstraintsCollection =>
            new SimpleSynchronizableStatusConstraintsCollection(new DefaultTransitionsSynchronizableStatusConstraints(new[]
            {
                new SynchronizableStatus(StatusInsert, SynchronizationSemantics.Insertion),
                new SynchronizableStatus(StatusUpdate, SynchronizationSemantics.Update),
                new SynchronizableStatus(StatusDelete, SynchronizationSemantics.Deletion),
                new SynchronizableStatus(StatusOk, SynchronizationSemantics.Unmodified)
            }));
    }
}
