/*
 * Finds remote adapters either by full compile-time type arguments or by a runtime Type. The
 * runtime lookup returns only the untyped IRemoteAdapter base.
 */
using System;

namespace Prinonor.EntityModel.Synchronization {
  public interface IRemoteAdapterRegistry {
    IRemoteAdapter<T, Key, Version> RemoteAdapterFor<T, Key, Version>()
      where T : ISynchronizable<Key, Version>
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
      where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>;

    IRemoteAdapter RemoteAdapterFor(System.Type synchronizableType);
  }
}
