/*
 * Asynchronously gets the keys for an entity type. Returning an ISet means each key appears at
 * most once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction {
  public interface IIdRetriever
  {
    Task<ISet<Key>> Fetch<T, Key, Version>() where T : class, ISynchronizable<Key, Version>
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
      where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>;
  }
}
