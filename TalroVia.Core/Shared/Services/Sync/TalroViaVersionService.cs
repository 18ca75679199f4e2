/*
 * Supplies a constant application version string, identical on every call.
 */
using Prinonor.EntityModel.Synchronization.Services.Settings;

namespace TalroVia.Core.Shared.Services.Sync;

public class TalroViaVersionService : IAppVersionService
{
    public string GetAppVersion()
    {
        return "1.0";
    }
}
