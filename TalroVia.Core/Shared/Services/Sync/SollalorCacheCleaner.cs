/*
 * Satisfies the cache-cleaning contract while doing nothing: it ignores the given IDs and
 * completes at once.
 */
using Prinonor.EntityModel.Synchronization.Services.BlobServices;

namespace TalroVia.Core.Shared.Services.Sync;

public class SollalorCacheCleaner : ICacheCleaner
{
    public Task CleanCacheExceptFor(IEnumerable<Guid> guids)
    {
        return Task.CompletedTask;
    }
}
