/*
 * Exposes an identifier that is comparable and equatable with its own type.
 */
using System;


namespace Prinonor.Common.ObjectModel
{
  public interface IIdentifiable<out T> where T : IComparable, IComparable<T>, IEquatable<T>
  {
    T  Id { get; }
  }
}
