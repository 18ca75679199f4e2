/*
 * Runs the app's activation sequence in a fixed order: setup, give the main window a Frame as
 * content if it has none, pass the activation arguments to the handlers, activate the window, then
 * run the post-activation steps. The handlers are injected through the constructor, so whoever
 * builds this service decides which handlers exist and in what order they are tried.
 */
using TalroVia.WinUI.Activation;
using TalroVia.WinUI.Contracts.Services;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TalroVia.WinUI.Services;

public class ActivationService : IActivationService
{
    private readonly ActivationHandler<LaunchActivatedEventArgs> _defaultHandler;
    private readonly IEnumerable<IActivationHandler> _activationHandlers;
    private readonly IWinUINavigationService _navigationService;

    private UIElement? _shell = null;

    public ActivationService(ActivationHandler<LaunchActivatedEventArgs> defaultHandler, IEnumerable<IActivationHandler> activationHandlers, IWinUINavigationService navigationService)
    {
        _defaultHandler = defaultHandler;
        _activationHandlers = activationHandlers;
        _navigationService = navigationService;
    }

    public async Task ActivateAsync(object activationArgs)
    {
        // Execute tasks before activation.
        await InitializeAsync();

        // Set the MainWindow Content.
        if (App.MainWindow.Content == null)
        {
            // Content is only assigned when the window is empty, so a later activation keeps the
            // existing content and its navigation state.
            App.MainWindow.Content = _shell ?? new Frame();
        }

        // Handle activation via ActivationHandlers.
        await HandleActivationAsync(activationArgs);

        // Activate the MainWindow.
        App.MainWindow.Activate();

        // Execute tasks after activation.
        await StartupAsync();
    }

    private async Task HandleActivationAsync(object activationArgs)
    {
        // Only the first handler in enumeration order whose CanHandle accepts the arguments runs,
        // and any later matches are skipped.
        var activationHandler = _activationHandlers.FirstOrDefault(h => h.CanHandle(activationArgs));

        if (activationHandler != null)
        {
            await activationHandler.HandleAsync(activationArgs);
        }

        // This check is independent of the one above, so the default handler can also run after a
        // specific handler whenever it accepts the same arguments.
        if (_defaultHandler.CanHandle(activationArgs))
        {
            await _defaultHandler.HandleAsync(activationArgs);
        }
    }

    private async Task InitializeAsync()
    {
        await Task.CompletedTask;
    }

    private async Task StartupAsync()
    {
        await Task.CompletedTask;
    }
}
