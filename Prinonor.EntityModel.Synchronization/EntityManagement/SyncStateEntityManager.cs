/*
 * Hands out one synchronization-aware repository per entity type. Each one wraps the plain
 * repository from the injected entity manager and shares the single status constraints collection.
 * Repositories are built on first request and then cached by type for the life of the manager.
 */
using System;
using System.Collections.Concurrent;
using Prinonor.Common;
using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.EntityManagement
{
    /// <summary>
    /// Provides repositories that are synchronize aware.
    /// </summary>
    public class SyncStateEntityManager : ISyncStateEntityManager
    {
        /// <summary>
        /// Keyed by entity type. The only writer is RepositoryFor, which stores a
        /// SyncStateEntityRepository&lt;T&gt; under typeof(T), so the `as` cast there finds the
        /// type it expects.
        /// </summary>
        private readonly ConcurrentDictionary<Type, ISyncStateEntityRepository> repositories =
            new ConcurrentDictionary<Type, ISyncStateEntityRepository>();

        private readonly IEntityManager _entityManager;
        private readonly ISynchronizableStatusConstraintsCollection _statusConstraint;

        public SyncStateEntityManager(IEntityManager entityManager, ISynchronizableStatusConstraintsCollection statusConstraint)
        {
            SimpleContracts.RequiresNotNull(entityManager, nameof(entityManager));
            SimpleContracts.RequiresNotNull(statusConstraint, nameof(statusConstraint));
            _entityManager = entityManager;
            _statusConstraint = statusConstraint;
        }

        /// <summary>
        /// Under concurrent first calls, GetOrAdd may run the factory more than once, but only one
        /// instance is stored and returned to every caller.
        /// </summary>
        public ISyncStateEntityRepository<T> RepositoryFor<T>() where T : class, ISynchronizable
        {
            return repositories.GetOrAdd(typeof(T),
                _ => new SyncStateEntityRepository<T>(_entityManager.RepositoryFor<T>().NotNull(),
                    _statusConstraint)) as ISyncStateEntityRepository<T>;
        }
    }
}
