namespace Prinonor.EntityModel.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Generics;
    using Transactional;
    using static Common.SimpleContracts;

    /// <summary>
    /// Base class for entity managers.  This allows you to create a single
    /// entity manager for all entities within your application or service.
    /// </summary>
    /// <remarks>
    /// Depending on the <see cref="ITransactionable">transactional impelementations</see> in use,
    /// there may or may not be a direct relationship between managers and the underlying
    /// database w.r.t connections.
    /// </remarks>
    public abstract class BaseEntityManager : IEntityManager
    {
        /// <summary>
        /// Keyed by entity type, so there is at most one repository per type.
        /// </summary>
        private readonly IDictionary<Type, IEntityRepository> _repositories
            = new Dictionary<Type, IEntityRepository>();

        /// <summary>
        /// ctor
        /// </summary>
        protected BaseEntityManager()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        protected BaseEntityManager(IDictionary<Type, IEntityRepository> repositories)
        {
            RequiresNotNull(repositories, nameof(repositories));
            // Each entry goes through AddRepository so every key and value gets the same null
            // checks. Entries are copied in, so later changes to the caller's dictionary are not
            // seen.
            foreach (var kvp in repositories)
            {
                AddRepository(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Adds the specified <paramref name="repository"/> for the given <paramref name="type"/>.
        /// </summary>
        public BaseEntityManager AddRepository(Type type, IEntityRepository repository)
        {
            RequiresNotNull(type, nameof(type));
            RequiresNotNull(repository, nameof(repository));
            // Indexer assignment, so registering a type again replaces the earlier repository
            // instead of throwing.
            _repositories[type] = repository;
            return this;
        }

        /// <summary>
        /// Adds the specified <paramref name="repository"/> for the given type, <typeparamref name="T"/>.
        /// </summary>
        public BaseEntityManager AddRepository<T>(IEntityRepository<T> repository)
            where T : class
        {
            RequiresNotNull(repository, nameof(repository));
            // Only the non-generic interface is stored, so a generic repository that does not also
            // implement it is rejected with ArgumentException.
            Requires<ArgumentException>(
                repository is IEntityRepository, "The given repository does not implement IEntityRepository"
            );
            return AddRepository(typeof(T), (IEntityRepository)repository);
        }

        /// <inheritdoc cref="IEntityManager.ManagedEntityTypes"/>
        public IReadOnlyList<Type> ManagedEntityTypes => _repositories.Keys.ToList();

        /// <inheritdoc cref="IEntityManager.RepositoryFor{T}"/>
        public IEntityRepository<T> RepositoryFor<T>()
            where T : class
        {
            // The cast throws InvalidCastException if the registered repository is not an
            // IEntityRepository<T>. An unregistered type gives null, because casting null
            // succeeds.
            return (IEntityRepository<T>)RepositoryFor(typeof(T));
        }

        /// <inheritdoc cref="IEntityManager.RepositoryFor(Type)"/>
        public IEntityRepository RepositoryFor(Type type)
        {
            RequiresNotNull(type, nameof(type));

            // An unregistered type returns null rather than throwing.
            _repositories.TryGetValue(type, out var repo);
            return repo;
        }

        /// <inheritdoc cref="ITransactionable.BeginTransactionAsync(CancellationToken)"/>
        public abstract Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default);
    }
}
