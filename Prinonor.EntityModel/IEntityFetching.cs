namespace Prinonor.EntityModel
{
    using System.Collections;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using ContentModel;

    /// <summary>
    /// Defines implementations that can read entities from some underlying store.
    /// </summary>
    public interface IEntityFetching : IAsyncCountable
    {
        /// <summary>
        /// Counts the total number of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>.
        /// </summary>
        Task<int> Count(Expression predicate);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>.
        /// </summary>
        Task<IList> Fetch(Expression predicate);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, limiting the result to the specified <paramref name="limit"/>.
        /// </summary>
        Task<IList> Fetch(Expression predicate, int limit);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, limiting the result to the specified <paramref name="limit"/>,
        /// and offsetting the start of the result by <paramref name="offset"/>.
        /// </summary>
        Task<IList> Fetch(Expression predicate, int limit, int offset);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>.
        /// </summary>
        Task<IList> Fetch(Expression predicate, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, limiting the result to the specified <paramref name="limit"/>.
        /// </summary>
        Task<IList> Fetch(Expression predicate, int limit, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Fetches a collection of entities that exist in the persistance store that
        /// meet the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, limiting the result to the specified <paramref name="limit"/>,
        /// and offsetting the start of the result by <paramref name="offset"/>.
        /// </summary>
        Task<IList> Fetch(
            Expression predicate, int limit, int offset,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Fetches the first entity found to exist in the persistance store that
        /// meets the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, returning null if nothing could be found.
        /// </summary>
        Task<object> FetchOne(Expression predicate);

        /// <summary>
        /// Fetches the first entity found to exist in the persistance store that
        /// meets the conditions expressed as a <see cref="LambdaExpression">lambda expression</see>
        /// in <paramref name="predicate"/>, returning null if nothing could be found.
        /// </summary>
        Task<object> FetchOne(
            Expression predicate, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Gets the <see cref="IEntityAggregateQuery">aggregate query</see> supported by the
        /// implementation, providing the ability to query for MIN/MAX of
        /// properties of the entity this repository represents.
        /// </summary>
        IEntityAggregateQuery AggregateQuery { get; }
    }
}
