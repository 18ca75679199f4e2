/*
 * Builds filter trees: each Where returns a clone with the new filter or sub-predicate appended
 * and leaves the receiver unchanged. The self-referencing TImplementation parameter lets derived
 * types get their own type back from every builder call. Clones copy the lists, not their
 * elements, so filter objects and sub-predicates are shared between copies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Prinonor.Common;

namespace Prinonor.ContentModel.Querying
{    
    /// <summary>
    /// Concrete predicate type that Query and the LINQ extensions work with.
    /// </summary>
    public class Predicate : Predicate<Predicate>
    {
        public Predicate()
        {
        }

        public Predicate(FilterCombinationOperator filterCombining) : base(filterCombining)
        {
        }
    }

    [DebuggerDisplay("{ToString()}")]
	public class Predicate<TImplementation> where TImplementation : Predicate<TImplementation>, new()
	{
		public IList<PropertyFilterExpression> Filters { get; private set; } = new List<PropertyFilterExpression>();
	    public IList<TImplementation> SubPredicates { get; private set; } = new List<TImplementation>();

	    /// <summary>
	    /// One operator joins both the filters and the sub-predicates of this level; Clone copies
	    /// it.
	    /// </summary>
	    public FilterCombinationOperator FilterCombining;
		
		public Predicate()
		{
		}

		public Predicate(FilterCombinationOperator filterCombining)
		{
			FilterCombining = filterCombining;
		}

		public TImplementation Where<TValue>(string propertyName, TValue value, ValueComparisionType comparisionType = ValueComparisionType.Equal)
		{
			SimpleContracts.RequiresNotNull(propertyName, "propertyName");
			SimpleContracts.RequiresNotNull(value, "value");

			var filter = new PropertyFilterExpression<TValue>(propertyName, value, comparisionType);
			return Where(filter);
		}

		public TImplementation Where(PropertyFilterExpression filter)
		{
			SimpleContracts.RequiresNotNull(filter, "filter");

			// The receiver is never modified, so a predicate can be reused as a base for several
			// different filter chains.
			var clone = Clone();
			clone.Filters.Add(filter);
			return clone;
		}

		public TImplementation Where(TImplementation subPredicate)
		{
			SimpleContracts.RequiresNotNull(subPredicate, "subPredicate");

			var clone = Clone();
			clone.SubPredicates.Add(subPredicate);
			return clone;
		}

		public virtual TImplementation Clone()
		{
			// New lists keep later additions to the clone out of the original, but the
			// PropertyFilterExpression objects, whose Value is settable, stay shared.
			var clone = new TImplementation
			{
				Filters = new List<PropertyFilterExpression>(Filters),
				SubPredicates = new List<TImplementation>(SubPredicates),
				FilterCombining = FilterCombining
			};

			return clone;
		}

		/// <summary>
		/// Query skips filtering when this is false; an empty predicate evaluated directly matches
		/// nothing.
		/// </summary>
		public bool Any()
		{
			return Filters.Count > 0 || SubPredicates.Count > 0;
		}

	    /// <summary>
	    /// Filters come first and sub-predicates follow in parentheses, all joined by the operator
	    /// name, for example "A Equal 1 Or (B NotEqual 2)".
	    /// </summary>
	    public override string ToString()
	    {
	        var filtersStr = Filters.Select(filter => filter.ToString()).ToList();
	        filtersStr.AddRange(SubPredicates.Select(predicate => $"({predicate})"));

	        return string.Join($" {FilterCombining} ", filtersStr);
	    }
    }
}
