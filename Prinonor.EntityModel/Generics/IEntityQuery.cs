/*
 * Declares a chainable query over T that also extends IAsyncCountable. Where, Skip, Take, OrderBy
 * and OrderByDescending each return an IEntityQuery<T>, so calls compose until Fetch returns the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel;

namespace Prinonor.EntityModel.Generics
{
    public interface IEntityQuery<T>: IAsyncCountable where T: class
    {
        IEntityQuery<T> Where(Expression<Func<T, bool>> predicate);

        IEntityQuery<T> Skip(int n);
        IEntityQuery<T> Take(int n);

        /// <summary>
        /// TRes is the type of the ordering key and is inferred from the expression.
        /// </summary>
        IEntityQuery<T> OrderBy<TRes>(Expression<Func<T, TRes>> orderExpression);
        IEntityQuery<T> OrderByDescending<TRes>(Expression<Func<T, TRes>> orderExpression);

        Task<IList<T>> Fetch();
        
        Task<IList<T>> Fetch(CancellationToken cancellationToken);
    }
}
