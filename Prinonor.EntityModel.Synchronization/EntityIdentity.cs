/*
 * Pairs an entity key with a version as a plain settable holder that can serve as both a versioned
 * and an identifiable object. Both type parameters must be comparable and equatable, both
 * generically and non-generically.
 */
using Prinonor.Common.ObjectModel;
using Prinonor.ContentModel;
using System;

namespace Prinonor.EntityModel.Synchronization
{
    public class EntityIdentity<Key, TVersion> : IVersioned<TVersion>, 
        IIdentifiable<Key>
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where TVersion : IComparable, IComparable<TVersion>, IEquatable<TVersion>
    {
        public Key Id { get; set; }
        public TVersion Version { get; set; }

        public EntityIdentity()
        {
        }

        public EntityIdentity(Key id, TVersion version) 
        {
            Id = id;
            Version = version;
        }

        public override string ToString()
        {
            // Renders as id@version, so id 42 with version 7 gives "42@7"; a null id or version
            // becomes an empty segment, as in "@7".
            return $"{Id}@{Version}";
        }
    }
}
