/*
 * Adapts an async table query to IEntityQuery. Each Where, Skip, Take, OrderBy and
 * OrderByDescending call composes a new table query and wraps it in a fresh instance, so the
 * instance it was called on keeps its own query field. Count and Fetch run whatever query has been
 * composed so far against the database.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Sqlite.Queries;

namespace Prinonor.EntityModel.Sqlite {
    /// <summary>
    /// Implements <see cref="IEntityQuery{TInterface}"/> to provide a query to a sqlite backed entity store.
    /// </summary>
    /// <typeparam name="TInterface">
    /// Must be the SQLite Model class.
    /// </typeparam>
    internal class SqliteEntityQuery<TInterface> : IEntityQuery<TInterface>
        where TInterface : class {
        /// <summary>
        /// Query this instance represents; replaced only by building a new wrapper, never
        /// reassigned.
        /// </summary>
        private readonly AsyncTableQueryExt<TInterface> _tableQuery;

        public SqliteEntityQuery(AsyncTableQueryExt<TInterface> tableQuery) {
            SimpleContracts.RequiresNotNull(tableQuery, "tableQuery");
            _tableQuery = tableQuery;
        }

        /// <inheritdoc />
        public Task<int> Count() {
            return _tableQuery.CountAsync();
        }

        /// <inheritdoc />
        public IEntityQuery<TInterface> Where(Expression<Func<TInterface, bool>> predicate) {
            // Returns a new wrapper, which lets callers chain calls or branch two different
            // queries from one starting point.
            return NewInstance(_tableQuery.Where(predicate));
        }

        /// <inheritdoc />
        public IEntityQuery<TInterface> Skip(int n) {
            return NewInstance(_tableQuery.Skip(n));
        }

        /// <inheritdoc />
        public IEntityQuery<TInterface> Take(int n) {
            return NewInstance(_tableQuery.Take(n));
        }

        /// <inheritdoc />
        public IEntityQuery<TInterface> OrderBy<TRes>(Expression<Func<TInterface, TRes>> orderExpression) {
            // Ordering is appended to the composed query; a later OrderBy adds to what the table
            // query already holds.
            return NewInstance(_tableQuery.OrderBy(orderExpression));
        }

        /// <inheritdoc />
        public IEntityQuery<TInterface> OrderByDescending<TRes>(Expression<Func<TInterface, TRes>> orderExpression) {
            return NewInstance(_tableQuery.OrderByDescending(orderExpression));
        }

        /// <inheritdoc />
        public Task<IList<TInterface>> Fetch() {
            return Fetch(CancellationToken.None);
        }

        public async Task<IList<TInterface>> Fetch(CancellationToken cancellationToken) {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await _tableQuery.ToListAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Single place that wraps a composed table query, used by every chaining method.
        /// </summary>
        private SqliteEntityQuery<TInterface> NewInstance(AsyncTableQueryExt<TInterface> tableQuery) {
            return new SqliteEntityQuery<TInterface>(tableQuery);
        }
    }
}
