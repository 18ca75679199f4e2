using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Represents an object which loadsspecified content.
    /// </summary>
    /// <typeparam name="T">Type of content.</typeparam>
    public interface IContentLoaderDelegate<T> : IErrorDescriptionBuilder
        where T : class
    {
        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <returns>The asynchronous task of the content of type T.</returns>
        Task<T> DoLoadContent(CancellationToken cancellationToken);

        /// <summary>
        /// Determines whether there is content to be loaded.
        /// </summary>
        /// <param name="content">The content to be loaded.</param>
        /// <returns>True if there is any content; false if empty.</returns>
        bool HasAnyContent(T content);
    }

    /// <summary>
    /// Represents an object which loadsspecified content.
    /// </summary>
    /// <typeparam name="T">Type of content.</typeparam>
    public interface IContentLoader<T>
        where T : class
    {
        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <returns>The asynchronous task of the content of type T.</returns>
        Task<T> LoadContent(CancellationToken cancellationToken = default);
    }
}
