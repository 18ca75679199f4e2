/*
 * Callback contract passed to a remote adapter's fetch methods. It receives fetched entities one
 * at a time or in batches, and progress as current and total counts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization {
  public interface IEntityFetchedHandler<T, in Key, Version>
    where T : ISynchronizable<Key, Version>
    where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
    where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version> {
    void UpdateCount(int current, int total);

    Task EntityFetched(T newEntity, CancellationToken cancellationToken);

    Task EntitiesFetched(IEnumerable<T> newEntities, CancellationToken cancellationToken);
  }
}
