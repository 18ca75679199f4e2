namespace Prinonor.EntityModel
{
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the non-generic aggregate query.
    /// </summary>
    public interface IEntityAggregateQuery
    {
        /// <summary>
        /// Returns the MIN of the value resulting from <paramref name="propertySelection"/>
        /// for a particular entity.
        /// </summary>
        Task<T> Min<T>(Expression propertySelection, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MIN of the value resulting from <paramref name="propertySelection"/>
        /// for a particular entity that also meets the conditions
        /// imposed by <paramref name="predicate"/>.
        /// </summary>
        Task<T> Min<T>(
            Expression propertySelection, Expression predicate,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MAX of the value resulting from <paramref name="propertySelection"/>
        /// for a particular entity.
        /// </summary>
        Task<T> Max<T>(Expression propertySelection, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the MAX of the value resulting from <paramref name="propertySelection"/>
        /// for a particular entity that also meets the conditions
        /// imposed by <paramref name="predicate"/>.
        /// </summary>
        Task<T> Max<T>(
            Expression propertySelection, Expression predicate,
            System.Threading.CancellationToken cancellationToken);
    }
}
