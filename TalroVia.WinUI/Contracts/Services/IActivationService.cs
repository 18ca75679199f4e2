/*
 * Takes an activation's arguments and handles them asynchronously.
 */
namespace TalroVia.WinUI.Contracts.Services;

public interface IActivationService
{
    Task ActivateAsync(object activationArgs);
}
