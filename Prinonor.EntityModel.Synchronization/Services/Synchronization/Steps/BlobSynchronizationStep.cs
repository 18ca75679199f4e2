/*
 * Runs blob synchronization as one step of the sync chain. It first syncs blobs with the
 * configured concurrency, then reads every blob id and clears cached data for any other id.
 * Finally it deletes the upload-tracking entries for the ids the blob service reports as uploaded.
 * A failure at any stage is recorded on the parameter rather than thrown, and the same parameter
 * is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps
{
    public class BlobSynchronizationStep : TaskFunction<SynchronizationParameter, SynchronizationParameter>
    {
        private readonly int _concurrency;
        private readonly IBlobService _blobService;
        private readonly ICacheCleaner _cacheCleaner;
        private readonly IBlobUploadIdentityManager _blobUploadIdentityManager;

        public BlobSynchronizationStep(int concurrency, IBlobService blobService, IBlobUploadIdentityManager blobUploadIdentityManager, ICacheCleaner cacheCleaner)
        {
            _concurrency = concurrency;
            _blobService = blobService ?? throw new ArgumentNullException(nameof(blobService));
            _cacheCleaner = cacheCleaner;
            _blobUploadIdentityManager = blobUploadIdentityManager;
        }

        protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            try
            {
                // The later calls read the blob service's state after this sync, so they must stay
                // in this order.
                await _blobService.Sync(_concurrency, progress, ct).AnyContext();
                var blobIds = await _blobService.GetAllBlobs().AnyContext();
                await _cacheCleaner.CleanCacheExceptFor(blobIds).AnyContext();
                // Read only after Sync has run, so it holds the ids uploaded during this run.
                var blobsToDelete = _blobService.SuccessfullyUploadedBlobIds;
                foreach (var blobId in blobsToDelete)
                {
                    await _blobUploadIdentityManager.DeleteBlobUploadEntityByBlobId(blobId);
                }
            }
            catch (Exception exception)
            {
                // An exception skips every remaining stage; for example, a failure while cleaning
                // the cache leaves all upload entries in place.
                parameter.AddException(exception);
            }
            return parameter;
        }
    }
}
