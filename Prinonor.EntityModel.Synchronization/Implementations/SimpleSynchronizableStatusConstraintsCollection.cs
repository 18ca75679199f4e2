/*
 * Constraints collection that hands out one shared constraints object for every entity type.
 */
using Prinonor.Common;
using System;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class SimpleSynchronizableStatusConstraintsCollection : ISynchronizableStatusConstraintsCollection
    {
        private readonly ISynchronizableStatusConstraints _constraints;

        public SimpleSynchronizableStatusConstraintsCollection(ISynchronizableStatusConstraints constraints)
        {
            SimpleContracts.RequiresNotNull(constraints, nameof(constraints));

            _constraints = constraints;
        }

        public ISynchronizableStatusConstraints ConstraintsForSynchronizable<T>() where T : ISynchronizable =>
            ConstraintsForSynchronizable(typeof(T));

        public ISynchronizableStatusConstraints ConstraintsForSynchronizable(Type synchronizableType)
        {
            // The type argument is ignored. Any type, including one never registered anywhere,
            // gets the same constraints that were passed to the constructor.
            return _constraints;
        }
    }
}
