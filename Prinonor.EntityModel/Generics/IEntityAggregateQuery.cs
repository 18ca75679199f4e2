namespace Prinonor.EntityModel.Generics
{
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a query against an <see cref="IEntityRepository{T}"/> that produces
    /// results for aggregate functions agains some set of properties that an entity
    /// consists of.  For example, aggregate queries could be made on things like
    /// the MIN or MAX of a particular datetime/integer/decimal property of an
    /// entity type.
    /// </summary>
    public interface IEntityAggregateQuery<TEntity> where TEntity : class
    {
        /// <summary>
        /// Returns the MIN of the value resulting from <paramref name="propertySelection"/>
        /// for a particular <typeparamref name="TEntity"/>.
        /// </summary>
        Task<TResult> Min<TResult>(
            Expression<System.Func<TEntity, TResult>> propertySelection, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MIN of the value resulting from <paramref name="propertySelection"/>
        /// for a particular <typeparamref name="TEntity"/> that also meets the conditions
        /// imposed by <paramref name="predicate"/>.
        /// </summary>
        Task<TResult> Min<TResult>(
            Expression<System.Func<TEntity, TResult>> propertySelection, Expression<System.Func<TEntity, bool>> predicate,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MAX of the value resulting from <paramref name="propertySelection"/>
        /// for a particular <typeparamref name="TEntity"/>.
        /// </summary>
        Task<TResult> Max<TResult>(
            Expression<System.Func<TEntity, TResult>> propertySelection, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MAX of the value resulting from <paramref name="propertySelection"/>
        /// for a particular <typeparamref name="TEntity"/> that also meets the conditions
        /// imposed by <paramref name="predicate"/>.
        /// </summary>
        Task<TResult> Max<TResult>(
            Expression<System.Func<TEntity, TResult>> propertySelection, Expression<System.Func<TEntity, bool>> predicate,
            System.Threading.CancellationToken cancellationToken);
    }
}
