/*
 * Records filter, ordering and paging calls on an entity query so that subclasses can turn them
 * into a real query in Count and Fetch. Each builder call clones the current query through Clone
 * and then changes only the clone. Clone asks the subclass for a fresh object via NewInstance and
 * copies the collected state into it. The query a caller started from stays unchanged, so one base
 * query can branch into several different ones.
 */
namespace Prinonor.EntityModel.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using ContentModel;
    using ContentModel.Querying;
    using Generics;

    /// <summary>
    /// Provides a base <see cref="IEntityQuery{T}"/> that insulates implementations
    /// that prefer not to deal with <see cref="Expression"/> trees by gathering them
    /// for further rooting and interpretation.
    /// </summary>
    public abstract class BaseExpressionCollectingQuery<TEntity> : IEntityQuery<TEntity>
        where TEntity : class
    {
        /// <summary>
        /// Stays null until the first Where call, so WhereExpressions returns null rather than an
        /// empty list for an unfiltered query; predicates are kept in call order.
        /// </summary>
        private List<Expression<Func<TEntity, bool>>> _where;
        /// <summary>
        /// Each entry pairs an ordering expression with its direction, in call order; it stays null
        /// until the first ordering call, and Orders exposes that null.
        /// </summary>
        private List<Tuple<Expression, SortDirection>> _orders;

        /// <inheritdoc cref="IAsyncCountable.Count"/>
        public abstract Task<int> Count();

        /// <inheritdoc cref="IEntityQuery{T}.Fetch(System.Threading.CancellationToken)"/>
        public abstract Task<IList<TEntity>> Fetch(System.Threading.CancellationToken cancellationToken);

        /// <inheritdoc cref="IEntityQuery{T}.Offset"/>
        public int Offset { get; private set; }
        /// <inheritdoc cref="IEntityQuery{T}.Limit"/>
        public int Limit { get; private set; } = int.MaxValue;

        /// <inheritdoc cref="IEntityQuery{T}.WhereExpressions"/>
        public IReadOnlyList<Expression<Func<TEntity, bool>>> WhereExpressions => _where;

        /// <inheritdoc cref="IEntityQuery{T}.Orders"/>
        public IReadOnlyList<Tuple<Expression, SortDirection>> Orders => _orders;

        /// <inheritdoc cref="IEntityQuery{T}.Fetch()"/>
        public Task<IList<TEntity>> Fetch() => Fetch(System.Threading.CancellationToken.None);

        /// <inheritdoc cref="IEntityQuery{T}.OrderBy{T}"/>
        public IEntityQuery<TEntity> OrderBy<TRes>(Expression<Func<TEntity, TRes>> orderExpression)
            => OrderBy(orderExpression, SortDirection.Ascending);

        /// <inheritdoc cref="IEntityQuery{T}.OrderByDescending{T}"/>
        public IEntityQuery<TEntity> OrderByDescending<TRes>(Expression<Func<TEntity, TRes>> orderExpression)
            => OrderBy(orderExpression, SortDirection.Descending);

        /// <inheritdoc cref="IEntityQuery{T}.Skip"/>
        public IEntityQuery<TEntity> Skip(int n)
        {
            var res = Clone();
            // This replaces the offset rather than adding to it: Skip(5).Skip(3) ends with Offset
            // 3, and n is stored without any range check.
            res.Offset = n;

            return res;
        }

        /// <inheritdoc cref="IEntityQuery{T}.Take"/>
        public IEntityQuery<TEntity> Take(int n)
        {
            var res = Clone();
            // This also replaces the previous value; a query that never calls Take keeps a Limit
            // of int.MaxValue.
            res.Limit = n;

            return res;
        }

        /// <inheritdoc cref="IEntityQuery{T}.Where"/>
        public IEntityQuery<TEntity> Where(Expression<Func<TEntity, bool>> predicate)
        {
            var res = Clone();
            if (res._where == null)
            {
                res._where = new List<Expression<Func<TEntity, bool>>>();
            }

            res._where.Add(predicate);

            return res;
        }

        /// <summary>
        /// OrderBy and OrderByDescending both end up here, and the typed lambda is stored as a
        /// plain Expression. For example, OrderBy(x =&gt; x.Name).OrderByDescending(x =&gt; x.Id)
        /// leaves Orders as (Name, Ascending), (Id, Descending).
        /// </summary>
        protected virtual IEntityQuery<TEntity> OrderBy<TRes>(
            Expression<Func<TEntity, TRes>> orderExpression, SortDirection direction
        )
        {
            var res = Clone();
            if (res._orders == null)
            {
                res._orders = new List<Tuple<Expression, SortDirection>>();
            }

            res._orders.Add(new Tuple<Expression, SortDirection>(orderExpression, direction));
            return res;
        }

        /// <summary>
        /// Copies the lists into new ones, so appending on the clone never touches this query's
        /// lists. State held only by a subclass is not copied here and has to come from
        /// NewInstance.
        /// </summary>
        private BaseExpressionCollectingQuery<TEntity> Clone()
        {
            var res = NewInstance();
            if (_where != null)
            {
                res._where = new List<Expression<Func<TEntity, bool>>>(_where);
            }

            res.Offset = Offset;
            res.Limit = Limit;
            if (_orders != null)
            {
                res._orders = new List<Tuple<Expression, SortDirection>>(_orders);
            }

            return res;
        }

        protected abstract BaseExpressionCollectingQuery<TEntity> NewInstance();
    }
}
