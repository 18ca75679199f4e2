using System.Threading.Tasks;
using System.Windows.Input;

namespace Prinonor.ContentModel.Loading
{
    /// <summary>
    /// Represents an object that therefore can have content 'loaded', without the details of loading.
    /// </summary>
    public interface IContentLoaded
    {
        /// <summary>
        /// The current loading state information.
        /// </summary>
        ILoadStateInfo LoadState { get; }

        /// <summary>
        /// Error retry button label.
        /// </summary>
        string ErrorRetryButtonLabel { get; }

        /// <summary>
        /// Empty description label.
        /// </summary>
        string EmptyDescriptionLabel { get; }

        /// <summary>
        /// Re-loading state label.
        /// </summary>
        string ReloadStateLabel { get; }

        /// <summary>
        /// Causes the content to be re-loaded.
        /// </summary>
        Task ReloadContent();

        /// <summary>
        /// Command to cause the content to be re-loaded.
        /// </summary>
        ICommand ReloadCommand { get; }
    }
}
