using System.Collections;
using System.Collections.Generic;

namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// Non-generic container for results of comparing two enumerable sets of 'typed' objects.
    /// </summary>
    public interface IEnumerableDifferences
    {
        /// <summary>
        /// The non-generic typed list of non-modified instances.
        /// </summary>
        IList Unmodified { get; }

        /// <summary>
        /// The non-generic typed list of 'added' instances.
        /// </summary>
        IList Added { get; }

        /// <summary>
        /// The non-generic typed list of 'removed' instances.
        /// </summary>
        IList Removed { get; }

        /// <summary>
        /// The non-generic typed list of 'modified' instanced.
        /// </summary>
        IList Modified { get; }
    }

    /// <summary>
    /// Container for results of comparing two enumerable sets of 'typed' objects.
    /// </summary>
    /// <typeparam name="T">The type of the 'typed' objects.</typeparam>
    public interface IEnumerableDifferences<out T> : IEnumerableDifferences
    {
        /// <summary>
        /// The typed list of non-modified instances.
        /// </summary>
        new IReadOnlyList<T> Unmodified { get; }

        /// <summary>
        /// The typed list of 'added' instances.
        /// </summary>
        new IReadOnlyList<T> Added { get; }

        /// <summary>
        /// The typed list of 'removed' instances.
        /// </summary>
        new IReadOnlyList<T> Removed { get; }

        /// <summary>
        /// The typed list of 'modified' instanced.
        /// </summary>
        new IReadOnlyList<T> Modified { get; }
    }
}
