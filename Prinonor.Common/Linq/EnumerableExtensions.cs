/*
 * Helpers over IEnumerable for building sets, concatenating sequences, running side effects,
 * reordering randomly or by given keys, and viewing a sequence as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.Common.Linq
{
    public static class EnumerableExtensionMethods
    {
        public static ISet<TSource> ToSet<TSource>(this IEnumerable<TSource> source)
        {   return new HashSet<TSource>(source);
        }

        /// <summary>
        /// Duplicates are kept. With a single input, that same enumerable is returned without
        /// copying; with two or more, the items are copied into a new List.
        /// </summary>
        public static IEnumerable<T> UnionAll<T>(params IEnumerable<T>[] enumerables)
        {
            SimpleContracts.RequiresNotNull(enumerables, nameof(enumerables));
            if(enumerables.Length == 0)
                return new T[0];
            if(enumerables.Length == 1)
                return enumerables[0];

            var list = new List<T>(enumerables[0]);
            for(var i = 1; i < enumerables.Length; i++)
                list.AddRange(enumerables[i]);

            return list;
        }

        /// <summary>
        /// The action runs on every item right away, in order, because ToArray forces the Select.
        /// The caller gets back an array of the same items.
        /// </summary>
        public static IEnumerable<T> Each<T>(this IEnumerable<T> enumerable, Action<T> function)
        {
            return enumerable.Select(item => { function(item); return item; }).ToArray();
        }

        /// <summary>
        /// The index passed to the action is the item's zero-based position in the source.
        /// </summary>
        public static IEnumerable<T> Each<T>(this IEnumerable<T> enumerable, Action<int, T> function)
        {
            return enumerable.Select((item, index) => { function(index, item); return item; }).ToArray();
        }

        /// <summary>
        /// Ordering is lazy, so the random keys are drawn each time the result is enumerated.
        /// Enumerating it twice can therefore give two different orders.
        /// </summary>
        public static IOrderedEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, Random random = null)
        {
            SimpleContracts.RequiresNotNull(enumerable, nameof(enumerable));
            if(random == null)
                random = new Random();

            return enumerable.OrderBy(item => random.Next());
        }

        /// <summary>
        /// Keys are taken from randomValues in a cycle by a counter that stays alive between
        /// enumerations. Example: with {3,1} over [a,b,c] the keys are 3,1,3, and the stable sort
        /// gives b,a,c.
        /// </summary>
        public static IOrderedEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, params int[] randomValues)
        {
            SimpleContracts.RequiresNotNull(enumerable, nameof(enumerable));
            SimpleContracts.RequiresNotNull(randomValues, nameof(randomValues));
            var index = 0;
            return enumerable.OrderBy(item => randomValues[index++ % randomValues.Length]);
        }

        /// <summary>
        /// When the source already implements IList, that same instance is returned, so changes to
        /// the result reach the source.
        /// </summary>
        public static IList<T> AsList<T>(this IEnumerable<T> enumerable)
        {
            return enumerable as IList<T> ?? enumerable.ToList();
        }
    }
}
