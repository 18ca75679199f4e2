/*
 * Wraps a TableQueryExt so queries can be built up and then run asynchronously under the
 * connection's lock. Each builder method (Where, Skip, Take, OrderBy, OrderByDescending) hands
 * back a new wrapper around whatever the matching inner call returns. Each terminal method starts
 * a task that takes the connection lock, runs the inner synchronous call, and releases the lock
 * when that call returns or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Sqlite.Queries
{
	/// <summary>
	///  Quick and dirty, replacement for the build in AsyncTableQuery. <br/>
	/// However this one uses the connections lock!
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class AsyncTableQueryExt<T>
	{
		/// <summary>
		/// This field is the only state the class keeps and is never reassigned; chaining calls
		/// produces new wrappers rather than changing this one.
		/// </summary>
		private readonly TableQueryExt<T> _innerQuery;

        public AsyncTableQueryExt(TableQueryExt<T> innerQuery)
        {
            _innerQuery = innerQuery;
        }

        public AsyncTableQueryExt<T> Where(Expression<Func<T, bool>> predExpr)
        {
            return new AsyncTableQueryExt<T>(_innerQuery.Where(predExpr));
        }

        /// <summary>
        /// This overload takes an already built, untyped expression tree and passes it to the inner
        /// query unchanged.
        /// </summary>
        public AsyncTableQueryExt<T> Where(Expression predExpr)
        {
	        return new AsyncTableQueryExt<T>(_innerQuery.Where(predExpr));
        }

        public AsyncTableQueryExt<T> Skip(int n)
        {
            return new AsyncTableQueryExt<T>(_innerQuery.Skip(n));
        }

        public AsyncTableQueryExt<T> Take(int n)
        {
            return new AsyncTableQueryExt<T>(_innerQuery.Take(n));
        }

        public AsyncTableQueryExt<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return new AsyncTableQueryExt<T>(_innerQuery.OrderBy<U>(orderExpr));
        }

        public AsyncTableQueryExt<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return new AsyncTableQueryExt<T>(_innerQuery.OrderByDescending<U>(orderExpr));
        }

        public Task<List<T>> ToListAsync()
        {
            // Task.Factory.StartNew keeps the calling thread free, and the lock is taken on the
            // worker thread. The using block releases the lock even when ToList throws, and the
            // exception then surfaces through the returned task.
            return Task.Factory.StartNew(() =>
            {
	            using (_innerQuery.Connection.Lock())
	            {
		            return _innerQuery.ToList();
	            }
            });
        }

        public Task<int> CountAsync()
        {
            return Task.Factory.StartNew(() =>
            {
	            using (_innerQuery.Connection.Lock())
	            {
		            return _innerQuery.Count();
	            }
            });
        }

        public Task<T> ElementAtAsync(int index)
        {
            return Task.Factory.StartNew(() =>
            {
	            using (_innerQuery.Connection.Lock())
	            {
		            return _innerQuery.ElementAt(index);
	            }
            });
        }

        public Task<T> FirstAsync()
        {
            return Task<T>.Factory.StartNew(() =>
            {
	            using (_innerQuery.Connection.Lock())
	            {
		            return _innerQuery.First();
	            }
            });
        }

        public Task<T> FirstOrDefaultAsync()
        {
            return Task<T>.Factory.StartNew(() =>
            {
	            using (_innerQuery.Connection.Lock())
	            {
		            return _innerQuery.FirstOrDefault();
	            }
            });
        }

        /// <summary>
        /// The delete runs under the same lock, and the returned int comes straight from the inner
        /// Delete.
        /// </summary>
        public Task<int> Delete(Expression<Func<T, bool>> predExpr)
        {
	        return Task<int>.Factory.StartNew(() =>
	        {
		        using (_innerQuery.Connection.Lock())
		        {
			        return _innerQuery.Delete(predExpr);
		        }
	        });
        }
    }
}
