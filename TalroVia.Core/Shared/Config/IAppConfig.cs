/*
 * Read-only configuration that exposes the application's base URL.
 */
namespace TalroVia.Core.Shared.Config
{
    public interface IAppConfig
    {
        string BaseUrl { get; }
    }
}
