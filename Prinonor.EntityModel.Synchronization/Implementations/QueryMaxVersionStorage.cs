/*
 * Answers the highest stored version of an entity type by querying that type's repository on every
 * call, so no separate record is kept. A read counts the rows first, then asks the aggregate query
 * for the maximum Version. A write stores nothing, since the value is always derived again from
 * the stored entities.
 */
using System;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Threading;
using Prinonor.ContentModel;
using Prinonor.EntityModel.Generics;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class QueryMaxVersionStorage : IVersionStorage
    {
        private readonly IEntityManager _entityManager;

        /// <summary>
        /// Takes the entity manager from the synchronization context.
        /// </summary>
        public QueryMaxVersionStorage(ISynchronizationContext context) : this(context.EntityManager)
        {
        }

        public QueryMaxVersionStorage(IEntityManager entityManager)
        {
            SimpleContracts.RequiresNotNull(entityManager, nameof(entityManager));

            _entityManager = entityManager;
        }

        public async Task<Version> GetCurrentMaxVersion<T, Version>(CancellationToken cancellationToken) where T : class, IVersioned<Version>
            where Version : IComparable<Version>
        {
            var repository = SimpleContracts.NotNull(_entityManager.RepositoryFor<T>());
            var count = await repository.Count().AnyContext();
            // An empty repository yields default(Version) without running the Max query, for
            // example null for a reference type or 0 for an integer version.
            if (count <= 0)
            {
                return default(Version);
            }
            
            var aggregateQuery = repository.AggregateQuery;
            var version = await aggregateQuery.Max<Version>((Expression<Func<T, Version>>)(e => e.Version), cancellationToken).AnyContext();
            return version;
        }

        public Task SetCurrentMaxVersion<T, Version>(Version version, CancellationToken cancellationToken) where T : class, IVersioned<Version>
            where Version : IComparable<Version>
        {
            // Completes at once; later reads reflect whatever entities have been saved by then.
            return TaskCompat.CompletedTask;
        }
    }
}
