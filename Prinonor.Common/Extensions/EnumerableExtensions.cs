/*
 * Compares two sequences element by element. The same reference, including two nulls, counts as
 * equal; a single null never does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.Common.Extensions
{
	public static class EnumerableExtensions
	{
		public static bool EnumerableEquals<T>(this IEnumerable<T> first, IEnumerable<T> second)
		{
			return ReferenceEquals(first, second) || (first != null && second != null && first.SequenceEqual(second));
		}
	}
}
