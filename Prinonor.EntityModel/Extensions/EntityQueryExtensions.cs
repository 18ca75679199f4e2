namespace Prinonor.EntityModel.Extensions
{
    using System;
    using System.Linq.Expressions;
    using ContentModel.Querying;
    using Generics;

    /// <summary>
    /// Defines extensions for <see cref="IEntityQuery{T}"/>.
    /// </summary>
    public static class EntityQueryExtensions
    {
        /// <summary>
        /// Applies an ordering with <paramref name="orderExpression"/> ordered as specified
        /// by <paramref name="direction"/>.
        /// </summary>
        public static IEntityQuery<T> OrderBy<T, TRes>(
            this IEntityQuery<T> query, Expression<Func<T, TRes>> orderExpression, SortDirection direction
        )
            where T : class
        {
            // Any direction other than Ascending falls through to descending, so a new
            // SortDirection member would sort descending here.
            if (direction == SortDirection.Ascending)
            {
                return query.OrderBy(orderExpression);
            }

            return query.OrderByDescending(orderExpression);
        }
    }
}
