/*
 * Supplies the application's version as a string through a single method.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public interface IAppVersionService
    {
        string GetAppVersion();
    }
}
