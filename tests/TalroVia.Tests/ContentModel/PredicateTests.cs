/*
 * Shows one Predicate nested inside another and applied directly in a LINQ Where over objects,
 * including an equality filter on a nullable int property.
 */
using System.Linq;
using Prinonor.ContentModel.Querying;
using Prinonor.ContentModel.Querying.Linq;
using Xunit;

namespace TalroVia.Tests.ContentModel
{
    public class PredicateTests
    {
        private class Row
        {
            public string Name { get; set; }
            public int? Size { get; set; }
        }

        [Fact]
        public void AnAndPredicateHoldsItsFiltersAndItsSubPredicatesAlsoOnNullableProperties()
        {
            var rows = new[]
            {
                new Row {Name = "a", Size = 1},
                new Row {Name = "a", Size = 2},
                new Row {Name = "b", Size = 1}
            };
            var sizeOne = new Predicate(FilterCombinationOperator.And).Where("Size", 1);
            var predicate = new Predicate(FilterCombinationOperator.And).Where("Name", "a").Where(sizeOne);

            // Only the first row has both Name "a" and Size 1: the second row fails the nested
            // size filter and the third row fails the name filter.
            var result = rows.Where(predicate).ToList();

            Assert.Same(rows[0], Assert.Single(result));
        }
    }
}
