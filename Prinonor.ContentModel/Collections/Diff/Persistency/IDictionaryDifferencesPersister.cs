using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Collections.Diff.Persistency
{
    /// <summary>
    /// Persists each type of collection of entities in the difference collection given, i.e. inserting, updating or deleting based on the contents of the collections.
    /// </summary>
    public interface IDictionaryDifferencesPersister
    {
        /// <summary>
        /// Persists the difference, objects, entities, in the dictionary collection. Each type is persisted sequentially.
        /// </summary>
        /// <param name="allDifferences">The difference collection.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <exception cref="PersistException">If there is an error persisting types.</exception>
        Task PersistDifferences(IDictionary<Type, IEnumerableDifferences> allDifferences, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Persists each type of collection of entities in the difference collection given, i.e. inserting, updating or deleting based on the contents of the collections.
    /// </summary>
    /// <typeparam name="T">The type of the entity.</typeparam>
    public interface IDictionaryDifferencesPersister<T>
    {
        /// <summary>
        /// Persists the difference, objects, entities, in the dictionary collection. Each type is persisted sequentially.
        /// </summary>
        /// <param name="differences">The difference collection.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <exception cref="PersistException">If there is an error persisting types.</exception>
        Task PersistDifferences(IDictionary<Type, IEnumerableDifferences<T>> differences, CancellationToken cancellationToken = default);
    }
}
