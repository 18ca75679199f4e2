namespace Prinonor.ContentModel.Querying
{
    /// <summary>
    /// Represents a set of binary operators used for value comparison.
    /// </summary>
    public enum ValueComparisionType {
        /// <summary>
        /// Values are explicit and non-contiguous, so default(ValueComparisionType) matches no
        /// named member.
        /// </summary>
        Equal = 13,
        NotEqual = 35,
        GreaterThan = 15,
        GreaterThanOrEqual = 16,
        LessThan = 20,
        LessThanOrEqual = 21,
    }
}
