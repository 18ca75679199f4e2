/*
 * Wraps another repository and passes every read, insert, update and delete on to it, for both the
 * generic and the non-generic repository interfaces. Generic members call Repository, and
 * non-generic ones call NonGenericRepository, which is the same object cast to IEntityRepository,
 * so the wrapped object must implement both interfaces. All forwarding members except the explicit
 * AggregateQuery are virtual. A subclass can override only the calls it wants to change and let
 * the rest pass through. The wrapped repository is read anew on each call, so replacing it through
 * the setter redirects every later call.
 */
namespace Prinonor.EntityModel.Implementations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Generics;
    using static Common.SimpleContracts;

    /// <summary>
    /// The class is abstract although it declares no abstract members, so it can only be used
    /// through a subclass. Because it implements both interface families, many names are
    /// overloaded. A lambda argument such as x =&gt; x.Id == 1 binds to the generic
    /// Fetch(Expression&lt;Func&lt;T, bool&gt;&gt;), while an argument already typed as Expression
    /// binds to Fetch(Expression). Likewise an argument typed as T binds to Insert(T), but one
    /// typed as object binds to Insert(object). The two paths therefore reach different members of
    /// the wrapped repository, and a subclass that overrides only one overload leaves the other
    /// untouched.
    /// </summary>
    public abstract class DelegatingEntityRepository<T> : IEntityRepository<T>, IEntityRepository where T : class
    {
        /// <summary>
        /// Set only through the Repository setter, so once construction has finished it holds a
        /// non-null object that also implements IEntityRepository.
        /// </summary>
        private IEntityRepository<T> _repository;

        /// <summary>
        /// Public and settable, so the wrapped repository can be swapped after construction.
        /// Nothing caches it, so every call made after a swap goes to the new instance. Query
        /// objects, aggregate queries and tasks obtained before the swap still belong to the old
        /// one.
        /// </summary>
        public IEntityRepository<T> Repository
        {
            // Returns the field as it is; the setter's checks mean it is never null once the
            // object exists.
            get => _repository;
            set
            {
                // The null check runs before the type check because null is not IEntityRepository
                // either. Without it, a missing repository would be reported as the wrong
                // interface instead of as a null argument.
                RequiresNotNull(value, nameof(value));
                // This check keeps the cast in NonGenericRepository from failing later. An object
                // that implements only IEntityRepository<T> is refused here with an
                // ArgumentException, rather than throwing InvalidCastException on the first
                // non-generic call.
                Requires<ArgumentException>(
                    value is IEntityRepository,
                    "The given value does not implement the IEntityRepository interface"
                );
                _repository = value;
            }
        }

        /// <summary>
        /// A hard cast made on every read; the setter's interface check ensures it succeeds for
        /// whatever value Repository currently holds.
        /// </summary>
        protected IEntityRepository NonGenericRepository => (IEntityRepository)Repository;

        /// <summary>
        /// Assigns through the validating setter, so the same null and interface checks apply at
        /// construction as on later replacement.
        /// </summary>
        protected DelegatingEntityRepository(IEntityRepository<T> repository)
        {
            Repository = repository;
        }

        /// <summary>
        /// The cast to IEntityRepository&lt;T&gt; throws InvalidCastException if the object serves
        /// another entity type or implements only the non-generic interface. A null argument passes
        /// the cast as null and is then rejected by the setter's null check.
        /// </summary>
        protected DelegatingEntityRepository(IEntityRepository repository)
            : this((IEntityRepository<T>)repository)
        {
        }

        /// <inheritdoc cref="IEntityRepository{T}.Count()"/>
        public virtual Task<int> Count() => Repository.Count();

        /// <inheritdoc cref="IEntityRepository{T}.Count(Expression{Func{T,bool}})"/>
        public virtual Task<int> Count(Expression<Func<T, bool>> predicate)
            => Repository.Count(predicate);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}})"/>
        public virtual Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate)
            => Repository.Fetch(predicate);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}},int)"/>
        public virtual Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit)
            => Repository.Fetch(predicate, limit);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}},int,int)"/>
        public virtual Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate, int limit, int offset)
            => Repository.Fetch(predicate, limit, offset);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}},CancellationToken)"/>
        public virtual Task<IList<T>> Fetch(
            Expression<Func<T, bool>> predicate, System.Threading.CancellationToken cancellationToken)
            => Repository.Fetch(predicate, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}},int,CancellationToken)"/>
        public virtual Task<IList<T>> Fetch(
            Expression<Func<T, bool>> predicate, int limit, System.Threading.CancellationToken cancellationToken)
            => Repository.Fetch(predicate, limit, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Fetch(Expression{Func{T,bool}},int,int,CancellationToken)"/>
        public virtual Task<IList<T>> Fetch(
            Expression<Func<T, bool>> predicate, int limit, int offset, System.Threading.CancellationToken cancellationToken)
            => Repository.Fetch(predicate, limit, offset, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.FetchOne(Expression{Func{T,bool}})"/>
        public virtual Task<T> FetchOne(Expression<Func<T, bool>> predicate)
            => Repository.FetchOne(predicate);

        /// <inheritdoc cref="IEntityRepository{T}.FetchOne(Expression{Func{T,bool}},CancellationToken)"/>
        public virtual Task<T> FetchOne(
            Expression<Func<T, bool>> predicate, System.Threading.CancellationToken cancellationToken)
            => Repository.FetchOne(predicate, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Query"/>
        public virtual IEntityQuery<T> Query => Repository.Query;

        /// <inheritdoc cref="IEntityRepository{T}.AggregateQuery"/>
        public virtual IEntityAggregateQuery<T> AggregateQuery => Repository.AggregateQuery;

        /// <inheritdoc cref="IEntityRepository{T}.Insert(T)"/>
        public virtual Task<bool> Insert(T entity)
            => Repository.Insert(entity);

        /// <inheritdoc cref="IEntityRepository{T}.Insert(IEnumerable{T})"/>
        public virtual Task<IList<T>> Insert(IEnumerable<T> entities)
            => Repository.Insert(entities);

        /// <inheritdoc cref="IEntityRepository{T}.Insert(T,CancellationToken)"/>
        public virtual Task<bool> Insert(T entity, System.Threading.CancellationToken cancellationToken)
            => Repository.Insert(entity, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Insert(IEnumerable{T},CancellationToken)"/>
        public virtual Task<IList<T>> Insert(IEnumerable<T> entities, System.Threading.CancellationToken cancellationToken)
            => Repository.Insert(entities, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Update(T)"/>
        public virtual Task<bool> Update(T entity)
            => Repository.Update(entity);

        /// <inheritdoc cref="IEntityRepository{T}.Update(IEnumerable{T})"/>
        public virtual Task<IList<T>> Update(IEnumerable<T> entities)
            => Repository.Update(entities);

        /// <inheritdoc cref="IEntityRepository{T}.Update(T,CancellationToken)"/>
        public virtual Task<bool> Update(T entity, System.Threading.CancellationToken cancellationToken)
            => Repository.Update(entity, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Update(IEnumerable{T},CancellationToken)"/>
        public virtual Task<IList<T>> Update(IEnumerable<T> entities, System.Threading.CancellationToken cancellationToken)
            => Repository.Update(entities, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(T)"/>
        public virtual Task<bool> Delete(T entity)
            => Repository.Delete(entity);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(T,CancellationToken)"/>
        public virtual Task<bool> Delete(T entity, System.Threading.CancellationToken cancellationToken)
            => Repository.Delete(entity, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(IEnumerable{T})"/>
        public virtual Task<IList<T>> Delete(IEnumerable<T> entities)
            => Repository.Delete(entities);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(IEnumerable{T},CancellationToken)"/>
        public virtual Task<IList<T>> Delete(IEnumerable<T> entities, System.Threading.CancellationToken cancellationToken)
            => Repository.Delete(entities, cancellationToken);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(Expression{Func{T,bool}})"/>
        public virtual Task<int> Delete(Expression<Func<T, bool>> predicate)
            => Repository.Delete(predicate);

        /// <inheritdoc cref="IEntityRepository{T}.Delete(Expression{Func{T,bool}},CancellationToken)"/>
        public virtual Task<int> Delete(Expression<Func<T, bool>> predicate, System.Threading.CancellationToken cancellationToken)
            => Repository.Delete(predicate, cancellationToken);

        /// <inheritdoc cref="IEntityFetching.Count(Expression)"/>
        public virtual Task<int> Count(Expression predicate)
            => NonGenericRepository.Count(predicate);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression)"/>
        public virtual Task<IList> Fetch(Expression predicate)
            => NonGenericRepository.Fetch(predicate);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression,int)"/>
        public virtual Task<IList> Fetch(Expression predicate, int limit)
            => NonGenericRepository.Fetch(predicate, limit);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression,int,int)"/>
        public virtual Task<IList> Fetch(Expression predicate, int limit, int offset)
            => NonGenericRepository.Fetch(predicate, limit, offset);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression,CancellationToken)"/>
        public virtual Task<IList> Fetch(Expression predicate, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Fetch(predicate, cancellationToken);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression,int,CancellationToken)"/>
        public virtual Task<IList> Fetch(Expression predicate, int limit, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Fetch(predicate, limit, cancellationToken);

        /// <inheritdoc cref="IEntityFetching.Fetch(Expression,int,int,CancellationToken)"/>
        public virtual Task<IList> Fetch(Expression predicate, int limit, int offset, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Fetch(predicate, limit, offset, cancellationToken);

        /// <inheritdoc cref="IEntityFetching.FetchOne(Expression)"/>
        public virtual Task<object> FetchOne(Expression predicate)
            => NonGenericRepository.FetchOne(predicate);

        /// <inheritdoc cref="IEntityFetching.FetchOne(Expression,CancellationToken)"/>
        public virtual Task<object> FetchOne(Expression predicate, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.FetchOne(predicate, cancellationToken);

        /// <summary>
        /// Implemented explicitly because the generic AggregateQuery property already uses this
        /// name with a different type. It is reached only through a reference typed as
        /// IEntityFetching or an interface derived from it. Unlike the other members it is not
        /// virtual, so overriding members in a subclass leaves it returning the wrapped
        /// repository's non-generic aggregate query.
        /// </summary>
        IEntityAggregateQuery IEntityFetching.AggregateQuery => NonGenericRepository.AggregateQuery;

        /// <inheritdoc cref="IEntityInserting.Insert(object)"/>
        public virtual Task<bool> Insert(object entity)
            => NonGenericRepository.Insert(entity);

        /// <inheritdoc cref="IEntityInserting.Insert(IEnumerable)"/>
        public virtual Task<IList> Insert(IEnumerable entities)
            => NonGenericRepository.Insert(entities);

        /// <inheritdoc cref="IEntityInserting.Insert(object,CancellationToken)"/>
        public virtual Task<bool> Insert(object entity, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Insert(entity, cancellationToken);

        /// <inheritdoc cref="IEntityInserting.Insert(IEnumerable,CancellationToken)"/>
        public virtual Task<IList> Insert(IEnumerable entities, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Insert(entities, cancellationToken);

        /// <inheritdoc cref="IEntityUpdating.Update(object)"/>
        public virtual Task<bool> Update(object entity)
            => NonGenericRepository.Update(entity);

        /// <inheritdoc cref="IEntityUpdating.Update(IEnumerable)"/>
        public virtual Task<IList> Update(IEnumerable entities)
            => NonGenericRepository.Update(entities);

        /// <inheritdoc cref="IEntityUpdating.Update(object,CancellationToken)"/>
        public virtual Task<bool> Update(object entity, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Update(entity, cancellationToken);

        /// <inheritdoc cref="IEntityUpdating.Update(IEnumerable,CancellationToken)"/>
        public virtual Task<IList> Update(IEnumerable entities, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Update(entities, cancellationToken);

        /// <inheritdoc cref="IEntityDeleting.Delete(object)"/>
        public virtual Task<bool> Delete(object entity)
            => NonGenericRepository.Delete(entity);

        /// <inheritdoc cref="IEntityDeleting.Delete(object,CancellationToken)"/>
        public virtual Task<bool> Delete(object entity, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Delete(entity, cancellationToken);

        /// <inheritdoc cref="IEntityDeleting.Delete(IEnumerable)"/>
        public virtual Task<IList> Delete(IEnumerable entities)
            => NonGenericRepository.Delete(entities);

        /// <inheritdoc cref="IEntityDeleting.Delete(IEnumerable,CancellationToken)"/>
        public virtual Task<IList> Delete(IEnumerable entities, System.Threading.CancellationToken cancellationToken)
            => NonGenericRepository.Delete(entities, cancellationToken);
    }
}
