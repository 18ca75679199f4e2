using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// Performs a difference between two (old and new) lists of objects.
    /// </summary>
    public interface IEnumerableDifferentiator
    {
        /// <summary>
        /// Compares two enumerables to determine which objects are unchanged, added, removed and modified.
        /// The comparision is performed by value.
        /// </summary>
        /// <param name="oldObjects">The existing objects used in the comparrison. Will be considered the pre-existing items.</param>
        /// <param name="newObjects">The new objects used in the comparrison. Will be considered the derived 'older' items.</param>
        /// <returns>A container for the results of comparing the two object collections.</returns>
        Task<IEnumerableDifferences> FindDifferences(IEnumerable oldObjects, IEnumerable newObjects);
    }

    /// <summary>
    /// Performs a difference between two (old and new) lists of 'typed' objects.
    /// </summary>
    /// <typeparam name="T">The 'typed' objects to compare.</typeparam>
    public interface IEnumerableDifferentiator<T>
    {
        /// <summary>
        /// Compares two enumerables to determine which objects are unchanged, added, removed and modified.
        /// The comparision is performed by reference.
        /// </summary>
        /// <param name="oldObjects">The existing objects used in the comparrison. Will be considered the pre-existing items.</param>
        /// <param name="newObjects">The new objects used in the comparrison. Will be considered the derived 'older' items.</param>
        /// <returns>A container for the results of comparing the two object collections.</returns>
        Task<IEnumerableDifferences<T>> FindDifferences(IEnumerable<T> oldObjects, IEnumerable<T> newObjects);
    }
}
