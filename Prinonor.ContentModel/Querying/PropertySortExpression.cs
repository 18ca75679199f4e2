/*
 * Holds one sort key, a property name and a direction, with the name checked for null when it is
 * constructed.
 */
using Prinonor.Common;

namespace Prinonor.ContentModel.Querying
{
    public class PropertySortExpression
    {
        public string PropertyName { get; set; }
        public SortDirection Direction { get; set; }

        public PropertySortExpression(string propertyName, SortDirection direction)
        {
            SimpleContracts.RequiresNotNull(propertyName, "propertyName");

            PropertyName = propertyName;
            Direction = direction;
        }
    }
}
