/*
 * Declares the only mutating configuration call: replacing the base URL.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public interface IWriteableAppConfiguration
    {
        void SetBaseUrl(string baseUrl);
    }
}
