/*
 * Lets a difference result be built from non-generic collections: each one is wrapped with
 * OfType<object>() before it goes to the generic base, and an optional equality comparer is passed
 * through unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.ContentModel.Collections.Diff
{
    
    /// <summary>
    /// Non-generic extension of EnumerableDifferences<object>.
    /// </summary>
    public class EnumerableDifferences : EnumerableDifferences<object>
    {
        public EnumerableDifferences()
        {
        }

        public EnumerableDifferences(IEqualityComparer<object> comparer)
            : base(comparer)
        {
        }

        /// <summary>
        /// A null argument stays null through the ?. operator, while OfType&lt;object&gt;() drops
        /// null elements, so an input of {a, null, b} reaches the base as {a, b}.
        /// </summary>
        public EnumerableDifferences(IEnumerable unmodifiedInstances = null, IEnumerable addedInstances = null, IEnumerable removedInstances = null, IEnumerable modifiedInstances = null)
            : base(unmodifiedInstances?.OfType<object>(), addedInstances?.OfType<object>(), removedInstances?.OfType<object>(), modifiedInstances?.OfType<object>())
        {
        }

        public EnumerableDifferences(IEqualityComparer<object> comparer, IEnumerable unmodifiedInstances = null, IEnumerable addedInstances = null, IEnumerable removedInstances = null, IEnumerable modifiedInstances = null)
            : base(comparer, unmodifiedInstances?.OfType<object>(), addedInstances?.OfType<object>(), removedInstances?.OfType<object>(), modifiedInstances?.OfType<object>())
        {
        }
    }
}
