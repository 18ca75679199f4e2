namespace Prinonor.EntityModel.Generics
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines an implementation that can delete existing entities from a some
    /// persistence store.
    /// </summary>
    public interface IEntityDeleting<T>
        where T : class
    {
        /// <summary>
        /// Deletes the specified <paramref name="entity"/> from a persistence store,
        /// returning a flag that will be <c>True</c> if anything was deleted.
        /// </summary>
        Task<bool> Delete(T entity);

        /// <summary>
        /// Deletes the specified <paramref name="entity"/> from a persistence store,
        /// returning a flag that will be <c>True</c> if anything was deleted.
        /// </summary>
        Task<bool> Delete(T entity, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the specified <paramref name="entities"/> from a persistence store,
        /// returning a collection of those entities that were affected.
        /// </summary>
        Task<IList<T>> Delete(IEnumerable<T> entities);

        /// <summary>
        /// Deletes the specified <paramref name="entities"/> from a persistence store,
        /// returning a collection of those entities that were affected.
        /// </summary>
        Task<IList<T>> Delete(IEnumerable<T> entities, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes any entities that may exist in a persistence store that meet the
        /// conditions imposed by <paramref name="predicate"/>
        /// </summary>
        Task<int> Delete(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Deletes any entities that may exist in a persistence store that meet the
        /// conditions imposed by <paramref name="predicate"/>
        /// </summary>
        Task<int> Delete(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken);
    }
}
