namespace Prinonor.ContentModel.Querying
{
    /// <summary>
    /// Sort direction, used for an Order.
    /// </summary>
    public enum SortDirection
    {
        /// <summary>
        /// Ascending is the zero value, so a default direction ascends.
        /// </summary>
        Ascending, Descending
    }
}
