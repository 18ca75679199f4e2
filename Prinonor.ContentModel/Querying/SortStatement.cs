/*
 * Builds an ordered list of sort keys: each OrderBy call returns a clone with one more key
 * appended and leaves the receiver unchanged. Earlier keys take priority, and later ones only
 * break ties.
 */
using System.Collections.Generic;
using Prinonor.Common;

namespace Prinonor.ContentModel.Querying
{
    public class SortStatement : SortStatement<SortStatement>
	{		
    }

	public class SortStatement<TImplementation> where TImplementation : SortStatement<TImplementation>, new()
	{
	    public IList<PropertySortExpression> Expressions { get; private set; } = new List<PropertySortExpression>();

		public TImplementation OrderBy(string propertyName, SortDirection direction = SortDirection.Ascending)
		{
			SimpleContracts.RequiresNotNull(propertyName, "propertyName");

			var sortExpression = new PropertySortExpression(propertyName, direction);
			return OrderBy(sortExpression);
		}

		public TImplementation OrderByDescending(string propertyName)
		{
			return OrderBy(propertyName, SortDirection.Descending);
		}

		/// <summary>
		/// Appending makes a later call the tie-breaker: OrderBy("Name").OrderByDescending("Age")
		/// sorts by Name, then by Age descending.
		/// </summary>
		public TImplementation OrderBy(PropertySortExpression sortExpression)
		{
			SimpleContracts.RequiresNotNull(sortExpression, "sortExpression");

			var clone = Clone();

			clone.Expressions.Add(sortExpression);

			return clone;
		}

	    public bool Any()
		{
			return Expressions.Count > 0;
		}

		/// <summary>
		/// The new list keeps the original's keys unchanged, but the PropertySortExpression objects
		/// themselves are shared and mutable.
		/// </summary>
		public virtual TImplementation Clone()
		{
			var clone = new TImplementation { Expressions = new List<PropertySortExpression>(Expressions) };
			return clone;
		}
	}
}
