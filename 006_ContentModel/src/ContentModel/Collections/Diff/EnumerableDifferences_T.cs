using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// Container for results of comparing two enumerable sets of 'typed' objects; the comparer tells which list holds an object.
    /// </summary>
    public class EnumerableDifferences<T> : IEnumerableDifferences<T>
    {
        private readonly IEqualityComparer<T> _comparer;

        public IReadOnlyList<T> Unmodified { get; }
        public IReadOnlyList<T> Added { get; }
        public IReadOnlyList<T> Removed { get; }
        public IReadOnlyList<T> Modified { get; }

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

        public EnumerableDifferences(IEnumerable<T> unmodifiedInstances = null, IEnumerable<T> addedInstances = null, IEnumerable<T> removedInstances = null, IEnumerable<T> modifiedInstances = null)
            : this(null, unmodifiedInstances, addedInstances, removedInstances, modifiedInstances)
        {
        }

        public EnumerableDifferences(IEqualityComparer<T> comparer, IEnumerable<T> unmodifiedInstances = null, IEnumerable<T> addedInstances = null, IEnumerable<T> removedInstances = null, IEnumerable<T> modifiedInstances = null)
        {
            _comparer = comparer ?? EqualityComparer<T>.Default;
            Unmodified = (unmodifiedInstances ?? Enumerable.Empty<T>()).ToList();
            Added = (addedInstances ?? Enumerable.Empty<T>()).ToList();
            Removed = (removedInstances ?? Enumerable.Empty<T>()).ToList();
            Modified = (modifiedInstances ?? Enumerable.Empty<T>()).ToList();
        }

        /// <summary>
        /// The difference an instance stands under, found with this container's comparer.
        /// </summary>
        public EnumerableDifference DifferenceOf(T instance)
        {
            if (Added.Contains(instance, _comparer)) return EnumerableDifference.Added;
            if (Removed.Contains(instance, _comparer)) return EnumerableDifference.Removed;
            if (Modified.Contains(instance, _comparer)) return EnumerableDifference.Modified;
            return EnumerableDifference.None;
        }
    }
}
