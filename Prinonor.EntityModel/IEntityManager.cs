namespace Prinonor.EntityModel
{
    using System;
    using System.Collections.Generic;
    using Generics;
    using Transactional;

    /// <summary>
    /// Defines a singlular access point to <see cref="IEntityRepository{T}">repositories</see>
    /// for entity types in an application.
    /// </summary>
    public interface IEntityManager : ITransactionable
    {
        /// <summary>
        /// Returns the entity types that the manager knows about.
        /// </summary>
        IReadOnlyList<Type> ManagedEntityTypes { get; }

        /// <summary>
        /// Returns the <see cref="IEntityRepository{T}"/> for the entity type, <typeparamref name="T"/>.
        /// </summary>
        IEntityRepository<T> RepositoryFor<T>()
            where T : class;

        /// <summary>
        /// Returns the <see cref="IEntityRepository"/> for the given <paramref name="type"/>.
        /// </summary>
        IEntityRepository RepositoryFor(Type type);
    }
}
