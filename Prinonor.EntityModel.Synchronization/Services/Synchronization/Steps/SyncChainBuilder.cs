/*
 * Assembles the synchronization chain from four steps that each take and return the same
 * SynchronizationParameter. The steps run in order: blob upload preparation, entity
 * synchronization, blob synchronization and database finalization. Dependencies are given once to
 * the constructor and shared by every chain built, while settings, context, connection and repair
 * type come with each build call.
 */
using System;
using Prinonor.Common.Sqlite.Database;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.ExceptionLog;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps
{
    public class SyncChainBuilder : ISyncChainBuilder
    {
        private readonly IBlobService _blobService;
        private readonly IExceptionLogService _exceptionLogService;
        private readonly ICacheCleaner _cacheCleaner;
        private readonly IHttpClientProvider _httpClientProvider;
        protected readonly IBlobUploadIdentityManager _blobUploadIdentityManager;

        public SyncChainBuilder(IBlobService blobService, IExceptionLogService exceptionLogService, ICacheCleaner cacheCleaner, 
            IHttpClientProvider httpClientProvider, IBlobUploadIdentityManager blobUploadIdentityManager)
        {
            _blobService = blobService ?? throw new ArgumentNullException(nameof(blobService));
            _exceptionLogService = exceptionLogService ?? throw new ArgumentNullException(nameof(exceptionLogService));
            _cacheCleaner = cacheCleaner ?? throw new ArgumentNullException(nameof(cacheCleaner));
            _httpClientProvider = httpClientProvider ?? throw new ArgumentNullException(nameof(httpClientProvider));
            _blobUploadIdentityManager = blobUploadIdentityManager ?? throw new ArgumentNullException(nameof(blobUploadIdentityManager));
        }

        /// <summary>
        /// repairSyncType is only handed on to the finalizer, where null skips the repair record.
        /// </summary>
        public virtual TaskFunction<SynchronizationParameter, SynchronizationParameter> BuildSynchronizationSteps(SynchronizationSettings settings, SynchronizationContext<Guid, long> context, SQLiteAsyncConnectionExt connection, Type repairSyncType)
        {
            // The five type arguments give the chain input and the output of each of the four
            // steps, all SynchronizationParameter.
            return TaskChainHelper.Of<SynchronizationParameter, SynchronizationParameter, SynchronizationParameter, SynchronizationParameter, SynchronizationParameter>(
                new BlobUploadPreparationStep(_blobUploadIdentityManager),
                BuildEntitySynchronization(settings, context),
                new BlobSynchronizationStep(settings.Concurrency, _blobService, _blobUploadIdentityManager, _cacheCleaner),
                new DatabaseFinalizerStep(connection, _exceptionLogService, repairSyncType));
        }

        public virtual string GetDescriptionForStep(int step)
        {
            // For example, step 3 is described as "Sync-Step 3".
            return $"Sync-Step {step}";
        }

        private static TaskFunction<SynchronizationParameter, SynchronizationParameter> BuildEntitySynchronization(SynchronizationSettings settings, SynchronizationContext<Guid, long> context)
        {
            // Entity synchronization is built for Guid keys and long versions, matching the
            // context's type arguments.
            return new SyncBuilder<Guid, long>
                { Concurrency = settings.Concurrency }
                .Build(context);
        }
    }
}
