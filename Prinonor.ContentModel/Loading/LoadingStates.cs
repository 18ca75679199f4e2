namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// State enumeration for data loading.
    /// </summary>
    public enum LoadingStates
    {
        /// <summary>
        /// Initial state, i.e. a new instance.
        /// </summary>
        Initial,

        /// <summary>
        /// Loading, which can be the initial load or subsequent reloads.
        /// </summary>
        Loading,

        /// <summary>
        /// Loading has completed and there may be loaded content.
        /// </summary>
        Loaded,

        /// <summary>
        /// Last loading attempt faulted with an error.
        /// </summary>
        Error
    }
}
