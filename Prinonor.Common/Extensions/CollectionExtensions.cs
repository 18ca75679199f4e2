/*
 * Extension methods that append many items to a collection in one call and return that same
 * collection, so calls can be chained. Both arguments are checked with
 * SimpleContracts.RequiresNotNull before anything is added.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Prinonor.Common.Extensions
{
	public static class CollectionExtensions
	{
		public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> content)
		{
			SimpleContracts.RequiresNotNull(collection, "collection");
			SimpleContracts.RequiresNotNull(content, "content");

			// A List<T> uses its own AddRange for the whole sequence at once. Any other collection
			// falls back to one Add call per item.
			var list = collection as List<T>;
			if (list != null)
			{
				list.AddRange(content);
				return collection;
			}

			foreach (var i in content)
				collection.Add(i);
			return collection;
		}

		public static ICollection<T> AddRange<T>(this ICollection<T> collection, params T[] values)
		{
			// The cast selects the IEnumerable overload. Without it, a T[] argument would bind to
			// this params overload again and call itself.
			return AddRange(collection, (IEnumerable<T>) values);
		}

		public static IProducerConsumerCollection<T> TryAddRange<T>(this IProducerConsumerCollection<T> collection, IEnumerable<T> content)
		{
			SimpleContracts.RequiresNotNull(collection, "collection");
			SimpleContracts.RequiresNotNull(content, "content");

			// The result of each TryAdd is discarded, so the collection is returned whether or not
			// every item was accepted.
			foreach (var i in content)
				collection.TryAdd(i);
			return collection;
		}
	}
}
