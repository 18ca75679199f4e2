/*
 * Assembles the sync pipeline as one chained task function that passes a SynchronizationParameter
 * from step to step: blob upload preparation, entity table synchronization, blob synchronization,
 * database cleanup and a finalizer. The builder keeps the services handed to its constructor and
 * gives each one to the step that uses it, while settings, context, connection and repair type
 * arrive with each call. It also maps a step index to a German progress text for display.
 */
using TalroVia.Core.Shared.Sync.Steps;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.ExceptionLog;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps;
using System;
using Prinonor.Common.Sqlite.Database;

namespace TalroVia.Core.Shared.Services.Sync
{
    public class SollalorChainBuilder : ISyncChainBuilder
    {
        private readonly IBlobService _blobService;
        private readonly IExceptionLogService _exceptionLogService;
        private readonly IBlobUploadIdentityManager _blobUploadIdentityManager;
        private readonly ICacheCleaner _cacheCleaner;
        private readonly IHttpClientProvider _httpClientProvider;
        private readonly IAppEntityDefinition _appEntityDefinition;

        public SollalorChainBuilder(IHttpClientProvider httpClientProvider, IBlobUploadIdentityManager blobUploadIdentityManager, ICacheCleaner cacheCleaner, IBlobService blobService, IExceptionLogService exceptionLogService, IAppEntityDefinition appEntityDefinition)
        {
            _httpClientProvider = httpClientProvider;
            _blobUploadIdentityManager = blobUploadIdentityManager;
            _cacheCleaner = cacheCleaner;
            _blobService = blobService;
            _exceptionLogService = exceptionLogService;
            _appEntityDefinition = appEntityDefinition;
        }

        public TaskFunction<SynchronizationParameter, SynchronizationParameter> BuildSynchronizationSteps(
            SynchronizationSettings settings, SynchronizationContext<Guid, long> context,
            SQLiteAsyncConnectionExt connection, Type repairSyncType)
        {
            // Steps run in the order listed; the cleanup and the finalizer get the same SQLite
            // connection, and only the finalizer also receives repairSyncType.
            return TaskChainHelper.Of(
                new BlobUploadPreparationStep(_blobUploadIdentityManager),
                BuildEntitySynchronization(settings, context),
                new SollalorBlobSynchronizationStep(settings.Concurrency, _blobService),
                new SollalorDatabaseCleanup(connection, _appEntityDefinition),
                new SollalorDatabaseFinalizerStep(connection, _exceptionLogService, repairSyncType));
        }

        public string GetDescriptionForStep(int step)
        {
            if (step < 0 && step > 3)
            {
                throw new ArgumentException("Es gibt nur Schritte 0 bis 4");
            }

            // Indexes 0, 1 and 2 have their own texts; every other value, including 3 and negative
            // numbers, falls to the default cleanup text, so step 7, for example, returns the
            // cleanup message.
            return step switch
            {
                0 => "Synchronisation wird vorbereitet",
                1 => "Tabellen werden synchronisiert",
                2 => "Blobs werden synchronisiert",
                _ => "Datenbank wird aufgeräumt"
            };
        }


        /// <summary>
        /// Builds the entity-table part of the chain with a fresh SyncBuilder, typed by Guid and
        /// long like the context, using the configured concurrency and bound to the given context.
        /// </summary>
        private static TaskFunction<SynchronizationParameter, SynchronizationParameter> BuildEntitySynchronization(SynchronizationSettings settings, SynchronizationContext<Guid, long> context)
        {
            return new SyncBuilder<Guid, long>
            {
                Concurrency = settings.Concurrency
            }.Build(context);
        }
    }
}
