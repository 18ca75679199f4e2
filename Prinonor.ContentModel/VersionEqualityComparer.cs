/*
 * Compares versioned items by their Version alone, so two different items carrying equal versions
 * are treated as equal, and hash codes are taken from the version to match.
 */
using System.Collections.Generic;

namespace Prinonor.ContentModel
{
    public class VersionEqualityComparer<T> : IEqualityComparer<IVersioned<T>>, IEqualityComparer<object>
        where T : System.IComparable<T>
    {
        public bool Equals(IVersioned<T> x, IVersioned<T> y)
        {
            // Two nulls are equal, and a null is never equal to a non-null item.
            if (x == null || y == null) return ReferenceEquals(x, y);
            var vx = x.Version;
            var vy = y.Version;
            return object.Equals(vx, vy);
        }

        public int GetHashCode(IVersioned<T> obj)
        {
            return obj?.Version?.GetHashCode() ?? 0;
        }

        bool IEqualityComparer<object>.Equals(object x, object y)
        {
            var versionedX = x as IVersioned<T>;
            var versionedY = y as IVersioned<T>;
            // If either side is not versioned, the comparison falls back to object.Equals, and
            // GetHashCode falls back the same way.
            if (versionedX == null || versionedY == null)
            {
                return object.Equals(x, y);
            }
            
            return Equals(versionedX, versionedY);
        }

        int IEqualityComparer<object>.GetHashCode(object obj)
        {
            if (obj == null) return 0;
            
            var v = obj as IVersioned<T>;
            if (v != null)
                return v.Version?.GetHashCode() ?? 0;
            
            return obj.GetHashCode();
        }
    }
}
