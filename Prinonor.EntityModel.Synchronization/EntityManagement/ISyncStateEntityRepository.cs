using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization.EntityManagement {
  /// <summary>
  /// Non-generic marker, so repositories for different entity types can sit in one collection, as
  /// SyncStateEntityManager's cache does.
  /// </summary>
  public interface ISyncStateEntityRepository {}

  /// <summary>
  /// A synchronization aware repository, known as "Branch" in the main diagram.
  /// </summary>
  /// <typeparam name="T">The type of the entity stored</typeparam>
  public interface ISyncStateEntityRepository<T> : ISyncStateEntityRepository where T : class, ISynchronizable
  {
    IEntityRepository<T> Repository { get; }

    /// <summary>
    /// Insert the entity and transitions its status to the intermediate insert status.
    /// </summary>
    /// <param name="synchronizable">The entity to insert</param>
    /// <param name="token">The canceling token</param>
    /// <returns>True if the operation succeeded, false otherwise.</returns>
    Task<bool> Insert(T synchronizable, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Batch form of Insert; each entity gets the same transition the single-entity overload
    /// describes.
    /// </summary>
    Task<bool> Insert(IEnumerable<T> synchronizables, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Udpate the entity if it already exists and transitions its status to the intermediate update status.
    /// </summary>
    /// <param name="synchronizable">The entity to update</param>
    /// <param name="token">The canceling token</param>
    /// <returns>True if the operation succeeded, false otherwise.</returns>
    Task<bool> Update(T synchronizable, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Batch form of Update; each entity gets the same transition the single-entity overload
    /// describes.
    /// </summary>
    Task<bool> Update(IEnumerable<T> synchronizables, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Delete the entity if possible or transition its status to the intermediate delete status.
    /// One of those two operation is always conducted.
    /// </summary>
    /// <param name="synchronizable">The entity to transition/delete</param>
    /// <param name="token">The canceling token</param>
    /// <returns>True if the operation succeeded, false otherwise.</returns>
    Task<bool> Delete(T synchronizable, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Batch form of Delete; each entity is either deleted or moved to the intermediate delete
    /// status.
    /// </summary>
    Task<bool> Delete(IEnumerable<T> synchronizables, CancellationToken token = new CancellationToken());

    /// <summary>
    /// Fetches the first entity matching the predicate supplied
    /// The <paramref name="predicate"/> will be combined with the knowledge of the synchronization intermediate state:
    /// Entity removed will not be returned.
    /// </summary>
    Task<T> FetchOne(Expression<Func<T, bool>> predicate);
    
    /// <summary>
    /// Fetchs a collection of entities that match the predicate supplied
    /// The <paramref name="predicate"/> will be combined with the knowledge of the synchronization intermediate state:
    /// Entity removed will not be returned.
    /// </summary>
    /// <returns>an collection of entities. This collection may be empty</returns>
    Task<IList<T>> Fetch();
    
    /// <summary>
    /// Overload that takes the predicate the comment above mentions; removed entities are still
    /// excluded.
    /// </summary>
    Task<IList<T>> Fetch(Expression<Func<T, bool>> predicate);
    
    /// <summary>
    /// Open query for further composition by the caller.
    /// </summary>
    IEntityQuery<T> Query();
  }
}
