/*
 * Lists the identities of locally stored entities whose sync status matches one chosen status,
 * reading them from the repository for T and reducing each to its id and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided
{
    public class RepositoryIdentityFetcher<T, Key, Version> : IEntityIdentityFetcher<Key, Version> 
        where T : class, ISynchronizable<Key, Version>
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        private readonly IEntityRepository<T> _repository;
        private readonly SynchronizableStatus _syncStatusToFetch;
        
        public RepositoryIdentityFetcher(
            IEntityManager entityManager,
            SynchronizableStatus syncStatusToFetch)
        {
            // The repository is resolved once here, so the fetcher stays bound to the entity
            // manager it was built with.
            _repository = SimpleContracts.NotNull(entityManager.RepositoryFor<T>());
            _syncStatusToFetch = syncStatusToFetch;
        }

        public async Task<IList<EntityIdentity<Key, Version>>> FetchAllEntityIdentities(Type synchronizableType, IProgress<ISteppedProgressUpdate> progressReporter, CancellationToken cancellationToken)
        {
            // Whole entities are loaded and then projected, and only their Id and Version reach
            // the result.
            var entities = await _repository
                .Fetch(e => e.SyncStatus == _syncStatusToFetch.Identifier)
                .AnyContext();
            
            return entities.Select(e => new EntityIdentity<Key, Version>(e.Id, e.Version)).ToList();
        }
    }
}
