/*
 * A handler first says whether it accepts an activation's arguments, then handles them.
 */
namespace TalroVia.WinUI.Activation;

public interface IActivationHandler
{
    bool CanHandle(object args);

    Task HandleAsync(object args);
}
