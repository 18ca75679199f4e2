/*
 * Read-only view of content loading, combining a LoadingStates value with boolean flags and the
 * last error, and exposing both INotifyPropertyChanged and a dedicated LoadingStateChanged event.
 */
using System.ComponentModel;

namespace Prinonor.ContentModel.Loading
{
    public interface ILoadStateInfo : INotifyPropertyChanged
    {
        event System.EventHandler<LoadStateEventArgs> LoadingStateChanged;
        LoadingStates State { get; }
        bool IsLoading { get; }
        bool IsInitiallyLoading { get; }
        bool IsLoadingAgain { get; }
        bool HasLoaded { get; }
        bool HasLoadedBefore { get; }
        bool HasError { get; }
        bool HasContent { get; }
        bool IsEmpty { get; }
        ErrorDescription Error { get; }
    }
}
