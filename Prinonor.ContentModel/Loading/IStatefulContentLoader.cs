namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Represents an object which maintains the asynchronous state of its content loading.
    /// </summary>
    /// <typeparam name="T">The type of content.</typeparam>
    public interface IStatefulContentLoader<T> : IContentLoader<T>
        where T : class
    {
        /// <summary>
        /// Current load state.
        /// </summary>
        ILoadStateInfo LoadStateInfo { get; }
    }
}
