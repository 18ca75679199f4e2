/*
 * Creates the blob upload-tracking entities as a step of the sync chain, before the blob step
 * later deletes the entries of uploaded blobs. A failure is stored on the parameter and the
 * parameter is returned unchanged, so the chain goes on.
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

    public class BlobUploadPreparationStep : TaskFunction<SynchronizationParameter, SynchronizationParameter>
    {
        private readonly IBlobUploadIdentityManager _blobUploadIdentityManager;

        public BlobUploadPreparationStep(IBlobUploadIdentityManager blobUploadIdentityManager)
        {
            _blobUploadIdentityManager = blobUploadIdentityManager;
        }

        protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            try
            {
                await _blobUploadIdentityManager.CreateBlobUploadEntities();
            }
            catch (Exception e)
            {
                // Recorded instead of rethrown, so later steps still run and see the error in the
                // parameter's exceptions.
                parameter.AddException(e);
            }

            return parameter;
        }
    }
}
