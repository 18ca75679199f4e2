/*
 * Declares one asynchronous cache-cleaning call that spares the Guids passed in.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public interface ICacheCleaner
    {
        Task CleanCacheExceptFor(IEnumerable<Guid> guids);
    }
}
