/*
 * Typed bridge to the remote side for one synchronizable type. Insert and Update return a T and
 * Delete returns a bool. Full and incremental fetches hand entities to a handler, while a single
 * entity can be fetched by key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization {
  public interface IRemoteAdapter<T, Key, Version> : IRemoteAdapter
    where T : ISynchronizable<Key, Version>
    where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
    where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version> {
    Task<T> Insert(T entity, CancellationToken cancellationToken);

    Task<T> Update(T entity, CancellationToken cancellationToken);

    Task<bool> Delete(T entity, CancellationToken cancellationToken);

    /// <summary>
    /// Both fetch methods return a Version. The incremental variant takes the version to start
    /// after, so the value returned by one call has the right type to feed the next.
    /// </summary>
    Task<Version> FetchAllEntities(IEntityFetchedHandler<T, Key, Version> fetchedHandler,
      CancellationToken cancellationToken);

    Task<Version> FetchAllEntitiesAfterVersion(Version version, IEntityFetchedHandler<T, Key, Version> fetchedHandler,
      CancellationToken cancellationToken);

    Task<T> FetchEntity(Key identity, CancellationToken cancellationToken);
  }
}
