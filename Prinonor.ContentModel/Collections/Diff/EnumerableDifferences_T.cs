/*
 * Holds the outcome of comparing two collections as four lists (unmodified, added, removed and
 * modified items) plus the equality comparer used. Every constructor funnels into the last one.
 * That constructor replaces null sequences with empty ones and copies each into a new List, so the
 * lists are never null and later changes to the source sequences don't show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// Container for results of comparing two enumerable sets of 'typed' objects.
    /// </summary>
    public class EnumerableDifferences<T> : IEnumerableDifferences<T>
    {
        /// <summary>
        /// The comparer the instances were compared with.
        /// </summary>
        public IEqualityComparer<T> Comparer { get; }

        public IReadOnlyList<T> Unmodified { get; }
        public IReadOnlyList<T> Added { get; }
        public IReadOnlyList<T> Removed { get; }
        public IReadOnlyList<T> Modified { get; }

        /// <summary>
        /// These casts to IList succeed because the main constructor always stores List&lt;T&gt;
        /// instances.
        /// </summary>
        IList IEnumerableDifferences.Unmodified => (IList) Unmodified;
        IList IEnumerableDifferences.Added => (IList) Added;
        IList IEnumerableDifferences.Removed => (IList) Removed;
        IList IEnumerableDifferences.Modified => (IList) Modified;

        public EnumerableDifferences() : this(null, null, null, null, null)
        {
        }

        public EnumerableDifferences(IEqualityComparer<T> comparer) : this(comparer, null, null, null, null)
        {
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, not this one; calls
        /// passing only sequences land here.
        /// </summary>
        public EnumerableDifferences(IEnumerable<T> unmodifiedInstances = null, IEnumerable<T> addedInstances = null, IEnumerable<T> removedInstances = null, IEnumerable<T> modifiedInstances = null)
            : this(null, unmodifiedInstances, addedInstances, removedInstances, modifiedInstances)
        {
        }

        public EnumerableDifferences(IEqualityComparer<T> comparer, IEnumerable<T> unmodifiedInstances = null, IEnumerable<T> addedInstances = null, IEnumerable<T> removedInstances = null, IEnumerable<T> modifiedInstances = null)
        {
            // Without a comparer, the default equality comparer of T is kept.
            Comparer = comparer ?? EqualityComparer<T>.Default;
            Unmodified = (unmodifiedInstances ?? Enumerable.Empty<T>()).ToList();
            Added = (addedInstances ?? Enumerable.Empty<T>()).ToList();
            Removed = (removedInstances ?? Enumerable.Empty<T>()).ToList();
            Modified = (modifiedInstances ?? Enumerable.Empty<T>()).ToList();
        }
    }
}
