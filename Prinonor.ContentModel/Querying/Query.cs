/*
 * Pairs an optional Predicate and SortStatement and applies them to an in-memory sequence through
 * the reflection-based extensions. A part that is null or empty is skipped, so an empty Query
 * returns its input unchanged.
 */
using System.Collections.Generic;
using Prinonor.ContentModel.Querying.Linq;

namespace Prinonor.ContentModel.Querying
{
	public class Query
	{
		public Predicate Filter { get; set; }
		public SortStatement Sorting { get; set; }

		public Query(Predicate filter = null, SortStatement sorting = null)
		{
			Filter = filter;
			Sorting = sorting;
		}

		public virtual IEnumerable<T> Fetch<T>(IEnumerable<T> enumerable)
		{
			// Filtering before sorting means only the items that pass the filter are copied and
			// sorted.
			enumerable = ApplyFilter(enumerable);
			enumerable = ApplySorting(enumerable);

			return enumerable;
		}

		public virtual IEnumerable<T> ApplyFilter<T>(IEnumerable<T> enumerable)
		{
			if (Filter != null && Filter.Any())
			{
				enumerable = enumerable.Where(Filter);
			}

			return enumerable;
		}

		public virtual IEnumerable<T> ApplySorting<T>(IEnumerable<T> enumerable)
		{
			if (Sorting != null && Sorting.Any())
			{
				enumerable = enumerable.OrderBy(Sorting);
			}

			return enumerable;
		}

	}
}
