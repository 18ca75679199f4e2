/*
 * Declares read access to entities of a reference type T: counting, list fetches and single
 * fetches filtered by a predicate, plus Query and AggregateQuery for building composed queries.
 * Predicates are expression trees rather than delegates, so an implementation can inspect or
 * translate them instead of only invoking them. Each Fetch and FetchOne overload has a twin that
 * also takes a CancellationToken.
 */
namespace Prinonor.EntityModel.Generics
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Prinonor.ContentModel;

    public interface IEntityFetching<T>: IAsyncCountable where T: class
    {
        Task<int> Count(Expression<Func<T, bool>> predicate);
        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate);
        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit);
        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit, int offset);

        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken);
        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit, CancellationToken cancellationToken);
        Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit, int offset, CancellationToken cancellationToken);
        
        Task<T> FetchOne(Expression<Func<T, bool>> predicate);
        Task<T> FetchOne(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken);

        /// <summary>
        /// Query returns an IEntityQuery&lt;T&gt;, whose chainable Where, Skip, Take and ordering
        /// calls end in Fetch.
        /// </summary>
        IEntityQuery<T> Query { get; }
        IEntityAggregateQuery<T> AggregateQuery { get; }
    }
}
