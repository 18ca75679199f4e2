/*
 * Checks recursively whether a predicate, or any sub-predicate nested at any depth, has a filter
 * on a given property name.
 */
using System.Linq;

namespace Prinonor.ContentModel.Querying.Extensions
{
    public static class PredicateExtensions
    {
        public static bool HasFilterForProperty(this Predicate predicate, string propertyName)
        {
            return predicate.Filters.Any(f => HasFilterForProperty(f, propertyName)) ||
                   predicate.SubPredicates.Any(p => HasFilterForProperty(p, propertyName));
        }

        public static bool HasFilterForProperty(PropertyFilterExpression filter, string propertyName)
        {
            // string.Equals(string) compares ordinally and is case-sensitive, so "Name" does not
            // match "name".
            return filter.PropertyName.Equals(propertyName);
        }
    }
}
