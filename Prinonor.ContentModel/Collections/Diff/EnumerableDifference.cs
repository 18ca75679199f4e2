namespace Prinonor.ContentModel.Collections.Diff
{
    /// <summary>
    /// Flags for enumerable differences
    /// </summary>
    public enum EnumerableDifference
    {
        /// <summary>
        /// None is the zero value, so a default-initialised value means no difference.
        /// </summary>
        None,
        Added,
        Removed,
        Modified
    }
}
