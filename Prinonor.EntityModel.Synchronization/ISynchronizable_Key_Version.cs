using Prinonor.Common.ObjectModel;
using Prinonor.ContentModel;

namespace Prinonor.EntityModel.Synchronization
{
  /// <summary>
  /// A synchronizable entity with its identity and version.
  /// </summary>
  public interface ISynchronizable<out Key, Version> : ISynchronizable, IIdentifiable<Key>, IVersioned<Version>
    where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
    where Version : System.IComparable<Version>
  {
  }
}
