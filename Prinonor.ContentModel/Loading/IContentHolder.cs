namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Allows access to a read-only instance of object, called content.
    /// </summary>
    /// <typeparam name="T">The type of the content.</typeparam>
    public interface IContentHolder<out T> where T : class
    {
        /// <summary>
        /// The content, which is an instance of the specified type.
        /// </summary>
        T Content { get; }
    }
}
