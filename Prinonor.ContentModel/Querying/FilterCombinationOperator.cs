/*
 * Logical operator used to join query filters: And or Or.
 */
namespace Prinonor.ContentModel.Querying
{
    public enum FilterCombinationOperator 
    {
        And,
        Or 
    }
}
