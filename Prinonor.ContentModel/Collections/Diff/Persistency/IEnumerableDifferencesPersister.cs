using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Collections.Diff.Persistency
{
    /// <summary>
    /// Depending on the supplied enumerable of differences, persists, i.e. inserts, updates or deletes, any entities.
    /// </summary>
    public interface IEnumerableDifferencesPersister
    {
        /// <summary>
        /// Persists the objects in the difference collection, i.e. inserting, updating or deleting based on the contents of the collection.
        /// </summary>
        /// <param name="differences">The difference collection.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        Task PersistDifferences(IEnumerableDifferences differences, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Persists entities of a given type, which are extracted from the enumerable collection of differences given,
    /// i.e. inserting, updating or deleting based on the contents of the collection.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IEnumerableDifferencesPersister<in T>
    {
        /// <summary>
        /// Persists the objects in the difference collection, i.e. inserting, updating or deleting based on the contents of the collection.
        /// </summary>
        /// <param name="differences">The difference collection.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        Task PersistDifferences(IEnumerableDifferences<T> differences, CancellationToken cancellationToken = default);
    }
}
