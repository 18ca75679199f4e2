using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// The results are the non-generic IEnumerableDifferences, so callers get IList views unless
    /// they cast to the generic interface.
    /// </summary>
    public interface IDictionaryDifferentiator
    {
        /// <summary>
        /// Compares two dictionaries, which have a Type as the key, and get the differences for each Type.
        /// </summary>
        /// <param name="allOldObjects">The 'old/current' object dictionary.</param>
        /// <param name="allNewObjects">The 'new' object dictionary.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <returns>A dictionary of the differences for each Type, or an empty dictionary if there are no differences.</returns>
        Task<IDictionary<Type, IEnumerableDifferences>> FindDifferences(IDictionary<Type, IList> allOldObjects, IDictionary<Type, IList> allNewObjects, CancellationToken cancellationToken = default);
    }
}
