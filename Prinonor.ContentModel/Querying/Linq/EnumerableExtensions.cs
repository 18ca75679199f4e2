/*
 * Provides LINQ-style OrderBy and Where overloads that take a SortStatement or a Predicate. They
 * evaluate it against each item by looking up its properties by name through reflection.
 * PredicateEvaluator checks a predicate's filters first and then its sub-predicates. It combines
 * the results with the predicate's And/Or operator and stops as soon as the outcome is known.
 * SortStatementBasedComparer compares two items one sort expression at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.ContentModel.Querying.Linq
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> OrderBy<T, TImplementation>(this IEnumerable<T> enumerable, SortStatement<TImplementation> statement) where TImplementation : SortStatement<TImplementation>, new()
		{
		    // Sorting is eager: the whole source is copied into a list and sorted in place.
		    // List.Sort is not stable, so items that compare equal may change order.
		    var list = enumerable.ToList();
			list.Sort(new SortStatementBasedComparer<T, TImplementation>(statement));
			return list;
		}

		public static IEnumerable<T> Where<T, TImplementation>(this IEnumerable<T> enumerable, Predicate<TImplementation> predicate) where TImplementation : Predicate<TImplementation>, new()
		{
			var evaluator = new PredicateEvaluator<T, TImplementation>();
			// Filtering is deferred, so the predicate is evaluated only when the result is
			// enumerated, and again on each enumeration.
			return enumerable.Where(item => evaluator.Evaluate(item, predicate));
		}
	}

	internal class PredicateEvaluator<T, TImplementation> where TImplementation : Predicate<TImplementation>, new()
	{
		private Type _type;

		public PredicateEvaluator()
		{
			_type = typeof(T);
		}

		/// <summary>
		/// Filters decide first; if they leave the result open, sub-predicates decide; if still
		/// open, the item fails. An Or predicate with no passing element, or an empty predicate,
		/// therefore yields false.
		/// </summary>
		public bool Evaluate(T item, Predicate<TImplementation> predicate)
		{
			var filterResult = EvaluateFilters(item, predicate);
			if (filterResult != null) return filterResult.Value;

			var subPredicateResult = EvaluateSubPredicates(item, predicate);
			return subPredicateResult ?? false;
		}

		private bool? EvaluateFilters(T item, Predicate<TImplementation> predicate)
		{
			var filters = predicate.Filters;

			for (var i = 0; i < filters.Count; i++)
			{
				var filter = filters[i];

				var property = Reflection.GetPropertySafe(_type, filter.PropertyName);
				bool passesTest;
				var propertyValue = property.GetValue(item);
				// For a string-sequence property, the filter tests membership of the filter
				// value's string form rather than comparing values.
				if (Reflection.IsStringEnumerable(property.PropertyType))
				{
					passesTest = EnumerableContains((IEnumerable<string>)propertyValue, filter.Value.ToString());
				}
				else
				{
					// A nullable property is checked as its underlying type, so an int? property
					// is treated as int.
					Reflection.EnsureImplementsComparable(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
					passesTest = CompareValues(propertyValue, filter.Value);
				}

			    // Only NotEqual inverts the test; any other comparison type behaves as equality.
			    if (filter.Type == ValueComparisionType.NotEqual)
				{
					passesTest = !passesTest;
				}

				// The last flag is set only for the final filter when no sub-predicates follow, so
				// an And chain can resolve to true here only when nothing else remains to check.
				var testResult = TestResult(passesTest, predicate.FilterCombining, i + 1 >= filters.Count && predicate.SubPredicates.Count == 0);
				if (testResult != null) return testResult;
			}

			return null;
		}

	    private bool EnumerableContains(IEnumerable<string> enumerable, string value)
		{
			if (enumerable == null) return false;

			foreach (var str in enumerable)
			{
				if (str == value) return true;
			}

			return false;
		}

		/// <summary>
		/// Null equals only null. Otherwise the property value's CompareTo decides, and 0 means
		/// equal. Built-in types such as Int32 throw ArgumentException from CompareTo(object) when
		/// the filter value is of another type.
		/// </summary>
		private bool CompareValues(object value1, object value2)
		{
			if (value1 == null)
			{
				if (value2 == null) return true;
				return false;
			}

			return ((IComparable)value1).CompareTo(value2) == 0;
		}

		private bool? EvaluateSubPredicates(T item, Predicate<TImplementation> predicate)
		{
			var subPredicates = predicate.SubPredicates;

			for (var i = 0; i < subPredicates.Count; i++)
			{
				var subPredicate = subPredicates[i];

				// Recursion applies each nested predicate's own combination operator, and its
				// boolean result is then combined under this level's operator.
				var passesTest = Evaluate(item, subPredicate);
				var testResult = TestResult(passesTest, predicate.FilterCombining, i + 1 >= subPredicates.Count);
				if (testResult != null) return testResult;
			}

			return null;
		}

		/// <summary>
		/// Null means keep going. Or returns true at the first passing element. And returns false
		/// at the first failing element and true only when the last element passes.
		/// </summary>
		private bool? TestResult(bool value, FilterCombinationOperator combination, bool last)
		{
			if (combination == FilterCombinationOperator.Or && value) return true;

			if (combination == FilterCombinationOperator.And)
			{
				if (!value) return false;
				if (last) return true;
			}
			return null;
		}
	}


	internal class SortStatementBasedComparer<T, TImplementation> : IComparer<T> where TImplementation : SortStatement<TImplementation>, new()
	{
		private readonly SortStatement<TImplementation> _statement;

		public SortStatementBasedComparer(SortStatement<TImplementation> statement)
		{
			_statement = statement;
		}

		/// <summary>
		/// Expressions are tried in order, and the first non-zero result wins. Sorting by Name then
		/// Age lets equal names fall through to Age. The property is looked up by reflection on
		/// every comparison.
		/// </summary>
		public int Compare(T x, T y)
		{
			var type = typeof(T);
			foreach (var expression in _statement.Expressions)
			{
				var property = Reflection.GetPropertySafe(type, expression.PropertyName);

				Type valueType = property.PropertyType;
				var underlyingType = Nullable.GetUnderlyingType(valueType);
				if (underlyingType != null) valueType = underlyingType;

				Reflection.EnsureImplementsComparable(valueType);

				var xValue = property.GetValue(x);
				var yValue = property.GetValue(y);

				var compareResult = CompareValues(xValue, yValue, expression.Direction);
				if (compareResult != 0) return compareResult;
			}
			return 0;
		}

		/// <summary>
		/// Nulls sort before non-null values in both directions, so x = null and y = 3 gives -1
		/// even when descending. Descending only swaps the operands of CompareTo.
		/// </summary>
		private static int CompareValues(object x, object y, SortDirection direction)
		{
			if (x == null)
			{
				if (y == null) return 0;
				return -1;
			}

			if (y == null) return 1;

			if (direction == SortDirection.Descending)
			{
				return ((IComparable)y).CompareTo(x);
			}

			return ((IComparable)x).CompareTo(y);
		}

	}
}
