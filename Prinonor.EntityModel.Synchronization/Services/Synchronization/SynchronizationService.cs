/*
 * Coordinates synchronization runs for the current active user. RequestSync enters the
 * synchronization lock and stores the run's info in an atomic field; StartSync builds the step
 * chain and parameter, and RunSync executes the chain without being awaited by the caller. The
 * lock's cancellation token is linked with the info's own token, so either one stops the run. When
 * the run ends, RunSync clears the atomic field, so GetActiveSync no longer returns it. Derived
 * classes publish the started and finished events, and periodic synchronisation is handed to a
 * handler built around this service.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Linq;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Util;
using Prinonor.ContentModel;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Synchronization.Exceptions;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Settings;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.EntityModel.Synchronization.Util;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public abstract class SynchronizationService : ISynchronizationService
    {
        /// <summary>
        /// Holds the info of the running sync; it starts as null, and RunSync clears it when a run
        /// ends.
        /// </summary>
        protected readonly AsyncAtomicField<SynchronizationInfo> _currentSyncProcess = new AsyncAtomicField<SynchronizationInfo>(null);
        protected readonly IUserService _userService;
        /// <summary>
        /// Caps logging: LogExceptions stops once its counter passes this value, so at most 101
        /// entries are written before the cutoff message.
        /// </summary>
        protected const int maxLoggedErrorCount = 100;
        protected readonly IDatabaseService _databaseService;
        protected readonly ISyncChainBuilder _syncChainBuilder;
        protected readonly IAppEntityDefinition _appEntityDefinition;
        protected readonly ISynchronizableStatusConstraintsCollection _statusConstraintsCollection;
        protected readonly ISynchronizationLock _synchronizationLock;
        protected readonly IAppSettingsService _appSettingsService;
        protected readonly PeriodicSynchronisationHandler _periodicSynchronisationHandler;
        protected readonly IHttpClientProvider _httpClientProvider;

        /// <summary>
        /// RunSync sets this header to a fresh Guid for each run and removes it in its finally
        /// block, so every request made during one run carries the same id.
        /// </summary>
        protected const string SyncDebugHeader = "X-Sync-Session-Id";

        protected abstract void PublishSynchronizationStartedEvent(SynchronizationInfo syncInfo);
        protected abstract void PublishSynchronizationFinishedEvent(SynchronizationInfo syncInfo);

        public SynchronizationService(
            IUserService userService,
            IDatabaseService databaseService,
            ISyncChainBuilder syncChainBuilder,
            IAppEntityDefinition appEntityDefinition,
            ISynchronizableStatusConstraintsCollection statusConstraintsCollection,
            ISynchronizationLock synchronizationLock,
            IHttpClientProvider httpClientProvider,
            IAppSettingsService appSettingsService)
        {
            _userService = userService.NotNull();
            _databaseService = databaseService.NotNull();
            _syncChainBuilder = syncChainBuilder ?? throw new ArgumentNullException(nameof(syncChainBuilder));
            _appEntityDefinition = appEntityDefinition.NotNull();
            _statusConstraintsCollection = statusConstraintsCollection.NotNull();
            _synchronizationLock = synchronizationLock ?? throw new ArgumentNullException(nameof(synchronizationLock));
            _appSettingsService = appSettingsService;
            _periodicSynchronisationHandler = new PeriodicSynchronisationHandler(this);
            _httpClientProvider = httpClientProvider;
        }

        public Task<SynchronizationInfo> RequestSync(SynchronizationSettings settings)
        {
            // The token returned with the lock is later linked into the run's cancellation, so
            // cancelling the lock cancels the chain.
            var (acquired, cancellationToken) = _synchronizationLock.Enter();

            // A null info tells the caller that no sync was started.
            if (!acquired)
            {
                // lock is already acquired => discard the new request and return an empty SynchronisationInfo.
                return Task.FromResult((SynchronizationInfo)null);
            }

            return _currentSyncProcess.GetOrCreate(() =>
            {
                return StartSync(settings, cancellationToken);
            });
        }

        /// <summary>
        /// Incoming only and without a repair pass; concurrency and RepairAll keep their defaults.
        /// </summary>
        public Task<SynchronizationInfo> RequestBaseSync()
        {
            return RequestSync(new SynchronizationSettings(SynchronizationDirection.Incoming)
            {
                WithRepairSync = false,
            });
        }

        /// <summary>
        /// Returns as soon as the chain is started; the work itself runs in the task stored in
        /// SynchronizationTask. Because this method is async, a missing user faults the returned
        /// task rather than throwing at the call. Null settings become a Both-direction default
        /// with repair enabled.
        /// </summary>
        protected virtual async Task<SynchronizationInfo> StartSync(SynchronizationSettings settings, CancellationToken lockToken)
        {
            var user = await _userService.GetCurrentActiveUser().AnyContext();
            if (user == null)
            {
                throw new InvalidOperationException("No user found while synchronizing!");
            }
            settings = settings ?? new SynchronizationSettings(SynchronizationDirection.Both);
            var connection = user.UserConnection;
            var entityManager = connection.SynchronizationEntityManager;
            var dbConnection = connection.SynchronizationConnection;


            // Stays null when repair is off, so no repair type reaches the chain or the step
            // builders.
            Type repairSyncType = null;
            if (settings.WithRepairSync)
            {
                repairSyncType = await GetLastRepairSync(connection).AnyContext();
            }

            var context = new SynchronizationContext<Guid, long>(
                new TableVersionStorage(dbConnection),
                entityManager,
                _appEntityDefinition.RemoteAdapterRegistry,
                _statusConstraintsCollection,
                null);

            var sync = _syncChainBuilder.BuildSynchronizationSteps(settings, context, dbConnection, repairSyncType);
            // The direction is passed explicitly from the settings instead of relying on the Both
            // default.
            var syncParameter = BuildSyncParameter(settings, dbConnection, repairSyncType, settings.SyncDirection);

            var syncInfo = new SynchronizationInfo(syncParameter, settings);

            // RunSync runs synchronously up to its first await, so the started event is published
            // before SynchronizationTask is assigned.
            var task = RunSync(sync, syncInfo, lockToken);

            syncInfo.SynchronizationTask = task;

            task.FireAndForget();

            return syncInfo;
        }

        /// <summary>
        /// Chooses the entity type for this run's repair. A defined type with no LastRepairSync row
        /// comes first; otherwise the row with the oldest LasRepairedAt wins. Example: entities A,
        /// B, C with rows only for A and B gives C; with rows for all three where A is oldest, it
        /// gives A. If the oldest row names a type that is no longer defined, that row is deleted
        /// and null is returned, so no repair runs this time.
        /// </summary>
        public virtual async Task<Type> GetLastRepairSync(DbConnection userConnection)
        {
            var syncTypes = await userConnection.Connection.Table<LastRepairSync>().ToListAsync().AnyContext();
            var syncTypesToCheck = syncTypes.Select(e => e.SyncType).ToSet();

            var entitiesToCheck = _appEntityDefinition.Entities.Select(e => e.Type).ToSet();

            entitiesToCheck.ExceptWith(syncTypesToCheck);
            // With several types lacking a row, which one is returned depends on the set's
            // enumeration order.
            if (entitiesToCheck.Count > 0)
            {
                return entitiesToCheck.First();
            }

            var entityToCheck = syncTypes.OrderBy(types => types.LasRepairedAt).FirstOrDefault();

            // Stale rows are removed here, so a later call moves on to the next oldest row.
            if (!_appEntityDefinition.Entities.Any(e => e.Type == entityToCheck.SyncType))
            {
                var name = entityToCheck.TypeName;
                await userConnection.Connection.Table<LastRepairSync>().DeleteAsync(e => e.TypeName == name).AnyContext();
                return null;
            }

            return entityToCheck.SyncType;
        }

        /// <summary>
        /// Runs the built chain with progress and cancellation, records any escaped exception on
        /// the parameter, and always resets the header, the finished flag and the active-sync field
        /// before publishing the finished event. Errors are logged only after that cleanup.
        /// </summary>
        protected virtual async Task RunSync(TaskFunction<SynchronizationParameter, SynchronizationParameter> sync, SynchronizationInfo syncInfo, CancellationToken lockToken)
        {
            PublishSynchronizationStartedEvent(syncInfo);
            var httpClient = _httpClientProvider.HttpClient;
            // The header goes on the shared client, so it applies to every request that client
            // sends until it is removed.
            httpClient.WithHeader(SyncDebugHeader, Guid.NewGuid().ToString());

            // Cancelling either the lock's token or the info's own token stops the chain.
            var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(lockToken, syncInfo.CancellationToken);
            try
            {
                // Each progress report from the steps is passed to AdvanceProgress on the info.
                var progress = new ImmediateProgress<ProgressState>(syncInfo.AdvanceProgress);

                await sync.Run(syncInfo.SynchronizationParameter, linkedSource.Token, progress).AnyContext();
            }
            catch (Exception ex)
            {
                syncInfo.SynchronizationParameter.AddException(ex);
                syncInfo.Cancel();
            }
            finally
            {
                httpClient.DefaultRequestHeaders.Remove(SyncDebugHeader);
                syncInfo.Finished = true;
                // Cleared before the finished event, so handlers of that event find no active sync
                // through GetActiveSync.
                _currentSyncProcess.Clear();
                PublishSynchronizationFinishedEvent(syncInfo);


            }

            LogExceptions(syncInfo.SynchronizationParameter.Exceptions);
        }

        /// <summary>
        /// Numbers each logged top-level exception with one index and each logged aggregate child
        /// as index.child. Cancellations are skipped and not counted. An aggregate's header line is
        /// written even when every child is filtered out, and ApiExceptions are written in full
        /// without the filter.
        /// </summary>
        protected virtual void LogExceptions(ConcurrentBag<Exception> exceptions)
        {
            var i = 0;
            foreach (var exception in exceptions)
            {
                if (exception is AggregateException aggregateException)
                {
                    Logger.Error($"Error in Sync [{i}] (Aggregate): {aggregateException.Message}");
                    var j = 0;
                    // Flatten lifts nested aggregates to one level; j advances only for logged
                    // children, so their numbers stay contiguous.
                    foreach (var childException in aggregateException.Flatten().InnerExceptions)
                    {
                        if (ExceptionShouldBeLogged(childException))
                        {
                            Logger.Error($"  Child of Aggregate [{i}.{j}]! {childException.GetExceptionMessageForDisplay()}");
                            j++;
                        }
                    }

                    i++;
                }
                else if (exception is ApiException apiException)
                {
                    Logger.Error($"ApiException:{apiException}");
                    Logger.Error($"{apiException.Message}");
                    Logger.Error($"{apiException.CompleteMessage()}");
                    Logger.Error($"Response: {apiException.Response}");
                    Logger.Error($"Request URI: {apiException.Response.RequestMessage.RequestUri}");
                    i++;
                }
                else if (ExceptionShouldBeLogged(exception))
                {
                    Logger.Error($"Error in Sync [{i}]! {exception.GetExceptionMessageForDisplay()}");
                    i++;
                }

                // Checked after each entry: when i reaches 101, the cutoff message is written and
                // the loop ends.
                if (i > maxLoggedErrorCount)
                {
                    Logger.Error($"More than {maxLoggedErrorCount} Errors in Sync! Not logging more. Fix these first...");
                    break;
                }
            }
        }

        /// <summary>
        /// Recurses through SynchronizationProcessException wrappers, so a cancellation wrapped at
        /// any depth is not logged. A wrapper with a null inner exception is logged, because null
        /// matches neither type check.
        /// </summary>
        private static bool ExceptionShouldBeLogged(Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                return false;
            }
            if (exception is SynchronizationProcessException syncProcessException)
            {
                return ExceptionShouldBeLogged(syncProcessException.InnerException);
            }

            return true;
        }

        /// <summary>
        /// Direction defaults to Both, but StartSync always passes the settings' direction.
        /// </summary>
        protected SynchronizationParameter BuildSyncParameter(
            SynchronizationSettings settings,
            SQLiteAsyncConnectionExt connection,
            Type repairSyncType,
            SynchronizationDirection direction = SynchronizationDirection.Both)
        {
            return new SynchronizationParameter(direction, BuildSynchronizationSteps(settings, connection, repairSyncType));
        }

        /// <summary>
        /// Produces one step builder per entity type to sync, each given the connection, the repair
        /// type and the RepairAll flag.
        /// </summary>
        private List<IEntitySynchronisationBuilder> BuildSynchronizationSteps(
            SynchronizationSettings settings,
            SQLiteAsyncConnectionExt connection,
            Type repairSyncType)
        {
            return GetEntitiesToSync(settings.EntitiesToSync)
                .Select(e => _appEntityDefinition.Get(e).GetSyncStepBuilder(connection, repairSyncType,
                    settings.RepairAll))
                .ToList();
        }

        private IEnumerable<Type> GetEntitiesToSync(List<Type> entitiesToSync)
        {
            // Null means every defined entity; an empty list means none.
            return entitiesToSync ?? _appEntityDefinition.Entities.Select(e => e.Type);
        }

        public async Task EnablePeriodicSynchronisation()
        {
            // The setting is read as whole minutes; for example, 15 becomes a 15-minute TimeSpan
            // through Humanizer's Minutes().
            var value = await _appSettingsService.Get(AppSettingsKeys.Synchronisation.PeriodicSyncIntervalInMinutes).AnyContext();
            _periodicSynchronisationHandler.Start(value.GetValue<int>().Minutes());
        }

        public void DisablePeriodicSynchronisation()
        {
            _periodicSynchronisationHandler.Stop();
        }

        /// <summary>
        /// Returns the active sync.
        /// </summary>
        public SynchronizationInfo GetActiveSync()
        {
            // Reads the field without creating anything; it returns null when no sync is running.
            return _currentSyncProcess.Peek();
        }

        public Task<DateTime?> GetLastSuccessfulSyncDate()
        {
            return _userService.GetLastSuccessfulSyncDate();
        }
    }
}
