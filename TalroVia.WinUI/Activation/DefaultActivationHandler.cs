using Microsoft.UI.Xaml;
using TalroVia.Core.Pages;
using TalroVia.WinUI.Contracts.Services;

namespace TalroVia.WinUI.Activation;

/// <summary>
/// On launch the root frame shows the sync page, which syncs the content before the main page opens.
/// </summary>
public class DefaultActivationHandler : ActivationHandler<LaunchActivatedEventArgs>
{
    private readonly IWinUINavigationService _navigationService;

    public DefaultActivationHandler(IWinUINavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    /// <summary>
    /// Only handles a launch while nothing is shown yet; this is also true when no frame exists.
    /// </summary>
    protected override bool CanHandleInternal(LaunchActivatedEventArgs args) => _navigationService.Frame?.Content == null;

    protected override Task HandleInternalAsync(LaunchActivatedEventArgs args)
    {
        // Pages are keyed by the view model's full type name; the launch arguments are passed on.
        _navigationService.NavigateTo(typeof(SyncViewModel).FullName!, args.Arguments);
        return Task.CompletedTask;
    }
}
