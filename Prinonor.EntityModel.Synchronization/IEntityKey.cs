namespace Prinonor.EntityModel.Synchronization
{
    /// <summary>
    /// The properties that identify a synchronized entity in a given state: its id and its version.
    /// </summary>
    public interface IEntityKey
    {
        /// <summary>
        /// Typed as object, so keys with any id and version type share this view.
        /// </summary>
        object Id { get; }
        object Version { get; }
    }
}
