/*
 * Wraps a plain entity repository so that writes move each entity through the sync status graph
 * and reads hide entities that hold the deletion status. The constructor looks up the insertion,
 * update and deletion statuses for T once. The write methods compare SyncStatus against those
 * identifiers, then either persist directly or ask the constraints to try a transition and act on
 * the result. The batch overloads run the single-entity calls concurrently and return true only
 * when every call does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Exceptions;
using Prinonor.EntityModel.Synchronization.Extensions;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Implementations;

namespace Prinonor.EntityModel.Synchronization.EntityManagement
{
    public class SyncStateEntityRepository<T> : ISyncStateEntityRepository<T> where T : class, ISynchronizable
    {
        private readonly ISynchronizableStatusConstraints _constraints;
        /// <summary>
        /// These three statuses are resolved once in the constructor. Construction throws
        /// SynchronizationSemanticException if the constraints for T have no status with one of the
        /// three semantics.
        /// </summary>
        private readonly SynchronizableStatus _insertStatus;

        public IEntityRepository<T> Repository { get; }

        private readonly SynchronizableStatus _updateStatus;
        private readonly SynchronizableStatus _deleteStatus;

        public SyncStateEntityRepository(IEntityRepository<T> repository, ISynchronizableStatusConstraintsCollection statusConstraints)
        {
            Prinonor.Common.SimpleContracts.RequiresNotNull(repository, nameof(repository));
            Prinonor.Common.SimpleContracts.RequiresNotNull(statusConstraints, nameof(statusConstraints));
            Repository = repository;
            // Must come before the three status lookups below, because they read from
            // _constraints.
            _constraints = statusConstraints.ConstraintsForSynchronizable<T>();
            _insertStatus = _constraints.EnforceFirstStatusWithSemantics(SynchronizationSemantics.Insertion);
            _updateStatus = _constraints.EnforceFirstStatusWithSemantics(SynchronizationSemantics.Update);
            _deleteStatus = _constraints.EnforceFirstStatusWithSemantics(SynchronizationSemantics.Deletion);
        }
        
        public async Task<T> FetchOne(Expression<Func<T, bool>> predicate)
        {
            // Take(1) limits the fetch to one row. FirstOrDefault then gives null when nothing
            // matches the predicate or only deletion-status entities do.
            var entity = await Repository
                         .Query
                         .Where(predicate)
                         .Where(e => e.SyncStatus != _deleteStatus.Identifier)
                         .Take(1).Fetch()
                         .AnyContext();
            return entity.FirstOrDefault();
        }
        
        public Task<IList<T>> Fetch()
        {
            return Repository
                .Query
                .Where(e => e.SyncStatus != _deleteStatus.Identifier)
                .Fetch();
        }

        public Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate)
        {
            return Repository
                .Query
                .Where(predicate)
                .Where(e => e.SyncStatus != _deleteStatus.Identifier)
                .Fetch();
        }

        /// <summary>
        /// Returns a query that is already filtered on the deletion status, so callers can chain
        /// more clauses. The unfiltered query stays reachable through Repository.
        /// </summary>
        public IEntityQuery<T> Query()
        {
          return Repository.Query.Where(e => e.SyncStatus != _deleteStatus.Identifier);
        }

        /// <summary>
        /// Apart from the insertion shortcut, the transition result decides the outcome. Changed
        /// saves the new deletion status through Update, so the row stays in storage. Invalid
        /// returns false without touching storage. NoChange returns true because there is nothing
        /// to save.
        /// </summary>
        public Task<bool> Delete(T synchronizable, CancellationToken token = new CancellationToken())
        {
            // Special care when status is inserted; Since the entity doesn't really exist for the remote, we just delete it
            if (synchronizable.SyncStatus == _insertStatus.Identifier) return Repository.Delete(synchronizable, token);
            var transitionResult = _constraints.TryTransitionToStatus(synchronizable, _deleteStatus);
            switch (transitionResult)
            {
                case SyncStatusTransition.Changed:
                    return Repository.Update(synchronizable, token);
                case SyncStatusTransition.Invalid:
                    return Task.FromResult(false);
                case SyncStatusTransition.NoChange:
                    return Task.FromResult(true);
                default:
                    // Reached for any value other than the three declared enum members.
                    throw new InvalidStatusException($"Unknown transition: {transitionResult}");
            }
        }


        /// <summary>
        /// The deletes run concurrently with the same token. A false from any entity makes the
        /// overall result false, and an exception from any of them faults the whole call.
        /// </summary>
        public async Task<bool> Delete(IEnumerable<T> synchronizables, CancellationToken token = default(CancellationToken))
        {
            return (await Task.WhenAll(synchronizables.Select(entity => Delete(entity, token))).ConfigureAwait(false)).All(r => r);
        }

        /// <summary>
        /// Only an entity with no status yet can be inserted. Its status is set to the insertion
        /// identifier before the row is written. Any non-null status throws, even one the
        /// constraints do not know.
        /// </summary>
        public Task<bool> Insert(T synchronizable, CancellationToken token = new CancellationToken())
        {
            if (synchronizable.SyncStatus is null)
            {
                synchronizable.SyncStatus = _insertStatus.Identifier;
                return Repository.Insert(synchronizable, token);
            }
            else
            {
                throw new InvalidStatusException(
                    $"Cannot insert entity {synchronizable}, it was already inserted or marked as inserted");
            }
        }

        /// <summary>
        /// The single Insert throws directly rather than returning a faulted task. So an entity
        /// that already has a status stops the enumeration at that point: inserts already started
        /// for earlier entities keep running, and later entities are never attempted.
        /// </summary>
        public async Task<bool> Insert(IEnumerable<T> synchronizables, CancellationToken token = default(CancellationToken))
        {
            return (await Task.WhenAll(synchronizables.Select(entity => Insert(entity, token))).ConfigureAwait(false)).All(r => r);
        }

        /// <summary>
        /// The checks run in this order. A null status goes through Insert, so the entity gets the
        /// insertion status rather than the update status. An insertion or update status is only
        /// re-saved and not changed. Any other status is asked to transition to the update status,
        /// and the result is handled the same way as in Delete.
        /// </summary>
        public Task<bool> Update(T synchronizable, CancellationToken token = new CancellationToken())
        {
            // if is is in the "Marked" for insertion state, we keep it at this state, since this hasn't been synchronized yet
            if (synchronizable.SyncStatus is null)
            {
                return Insert(synchronizable, token);
            }
            if (synchronizable.SyncStatus == _insertStatus.Identifier || synchronizable.SyncStatus == _updateStatus.Identifier)
            {
                // Just update so the changes are persisted
                return Repository.Update(synchronizable, token);
            }
            var transitionResult = _constraints.TryTransitionToStatus(synchronizable, _updateStatus);
            switch (transitionResult)
            {
                case SyncStatusTransition.Changed:
                    return Repository.Update(synchronizable, token);
                case SyncStatusTransition.Invalid:
                    return Task.FromResult(false);
                case SyncStatusTransition.NoChange:
                    return Task.FromResult(true);
                default:
                    throw new InvalidStatusException($"Unknown transition: {transitionResult}");
            }
        }

        /// <summary>
        /// Same aggregation as the other batch overloads: the result is true only if every entity's
        /// update returns true.
        /// </summary>
        public async Task<bool> Update(IEnumerable<T> synchronizables, CancellationToken token = default(CancellationToken))
        {
            return (await Task.WhenAll(synchronizables.Select(entity => Update(entity, token))).ConfigureAwait(false)).All(r => r);
        }
    }
}
