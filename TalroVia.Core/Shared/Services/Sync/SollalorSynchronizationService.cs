/*
 * Starts and tracks one entity synchronization at a time for the current user. A request must
 * first enter the synchronization lock, then a stored process field supplies the running sync's
 * info. StartSync builds a step chain and a per-entity parameter, then launches RunSync in the
 * background and returns the info at once. RunSync forwards progress, records any failure on the
 * parameter, and in its finally block clears the stored process so the next request can start a
 * new sync. GetLastRepairSync picks which entity type, if any, gets a repair pass in this run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Linq;
using Prinonor.Common.Util;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Exceptions;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps;
using Prinonor.EntityModel.Synchronization.Services.User;
using Serilog;

namespace TalroVia.Core.Shared.Services.Sync;

public class SollalorSynchronizationService : ISynchronizationService
{
    private const string SyncDebugHeader = "X-Sollalor-Sync-Session-Id";

    /// <summary>
    /// Holds the info of the sync in progress; RunSync clears it when a run ends, and GetActiveSync
    /// reads it without starting anything.
    /// </summary>
    private readonly AsyncAtomicField<SynchronizationInfo> _currentSyncProcess = new(null);
    private readonly IUserService _userService;
    private readonly ISyncChainBuilder _syncChainBuilder;
    private readonly IAppEntityDefinition _appEntityDefinition;
    private readonly ISynchronizableStatusConstraintsCollection _statusConstraintsCollection;
    private readonly ISynchronizationLock _synchronizationLock;
    private readonly IHttpClientProvider _httpClientProvider;

    public SollalorSynchronizationService(
        IUserService userService,
        ISyncChainBuilder syncChainBuilder,
        IAppEntityDefinition appEntityDefinition,
        ISynchronizableStatusConstraintsCollection statusConstraintsCollection,
        ISynchronizationLock synchronizationLock,
        IHttpClientProvider httpClientProvider)
    {
        _userService = userService ?? throw new ArgumentNullException(nameof(userService));
        _syncChainBuilder = syncChainBuilder ?? throw new ArgumentNullException(nameof(syncChainBuilder));
        _appEntityDefinition = appEntityDefinition ?? throw new ArgumentNullException(nameof(appEntityDefinition));
        _statusConstraintsCollection = statusConstraintsCollection ??
                                       throw new ArgumentNullException(nameof(statusConstraintsCollection));
        _synchronizationLock = synchronizationLock ?? throw new ArgumentNullException(nameof(synchronizationLock));
        _httpClientProvider = httpClientProvider ?? throw new ArgumentNullException(nameof(httpClientProvider));
    }

    public Task<SynchronizationInfo> RequestSync(SynchronizationSettings? settings = null)
    {
        // Passed settings are copied into a new object carrying direction, entity list, repair
        // flag and concurrency, so StartSync's RepairAll change does not touch the caller's
        // instance.
        return settings != null
            ? RequestSyncInBothDirections(new SynchronizationSettings(settings.SyncDirection, settings.EntitiesToSync)
            {
                WithRepairSync = settings.WithRepairSync,
                Concurrency = settings.Concurrency
            })
            : RequestSyncInBothDirections(new SynchronizationSettings(
                SynchronizationDirection.Both));
    }

    public Task<SynchronizationInfo> RequestBaseSync()
    {
        // Incoming only and without a repair pass, so GetLastRepairSync is not queried.
        return RequestSyncInBothDirections(new SynchronizationSettings(SynchronizationDirection.Incoming)
        {
            WithRepairSync = false
        });
    }

    public Task<SynchronizationInfo> RequestSyncInBothDirections(SynchronizationSettings settings)
    {
        // When the lock cannot be entered, the caller gets a completed task whose result is null
        // rather than an exception, so callers must check for null.
        var (locked, lockToken) = _synchronizationLock.Enter();

        if (!locked)
        {
            return Task.FromResult<SynchronizationInfo>(null!);
        }

        // The lock token is handed to the sync so that cancelling the lock also cancels the
        // running steps through the linked token in RunSync.
        return _currentSyncProcess.GetOrCreate(() =>
            StartSync(settings, lockToken));
    }

    private async Task<SynchronizationInfo> StartSync(SynchronizationSettings settings, CancellationToken lockToken)
    {
        // A sync needs an active user, because its connection supplies the entity manager and the
        // database used below.
        var user = await _userService.GetCurrentActiveUser().AnyContext() ??
                   throw new InvalidOperationException("No user found while synchronizing!");

        settings ??= new SynchronizationSettings(SynchronizationDirection.Both);
        // This mutates the settings object; callers of RequestSyncInBothDirections pass theirs
        // directly, unlike RequestSync, which passes a copy.
        settings.RepairAll = false;

        var connection = user.UserConnection;
        var entityManager = connection.SynchronizationEntityManager;
        
        var database = connection.SynchronizationConnection;

        // A null repair type means no entity gets a repair pass in this run.
        Type? repairSyncType = settings.WithRepairSync ? await GetLastRepairSync(connection).AnyContext() : null;

        var context = new SynchronizationContext<Guid, long>(
            new TableVersionStorage(database),
            entityManager,
            _appEntityDefinition.RemoteAdapterRegistry,
            _statusConstraintsCollection);

        var sync = _syncChainBuilder.BuildSynchronizationSteps(settings, context, database, repairSyncType);

        var syncParameter = BuildSyncParameter(settings, database, repairSyncType, settings.SyncDirection);

        var syncInfo = new SynchronizationInfo(syncParameter, settings);

        // RunSync runs up to its first await on this thread, and the task is stored on the info
        // before it is detached, so callers can await completion through SynchronizationTask.
        var syncTask = RunSync(sync, syncInfo, lockToken);

        syncInfo.SynchronizationTask = syncTask;

        syncTask.FireAndForget();

        return syncInfo;
    }

    private async Task RunSync(
        TaskFunction<SynchronizationParameter, SynchronizationParameter> sync,
        SynchronizationInfo syncInfo,
        CancellationToken lockToken)
    {
        var client = _httpClientProvider.HttpClient;
        client.WithHeader(SyncDebugHeader, Guid.NewGuid().ToString());

        // The sync stops when either the lock token or the info's own token is cancelled.
        using var linkedToken = CancellationTokenSource.CreateLinkedTokenSource(
            lockToken,
            syncInfo.CancellationToken);

        try
        {
            // Each progress report from the steps is passed straight to the info's
            // AdvanceProgress.
            var progress = new ImmediateProgress<ProgressState>(syncInfo.AdvanceProgress);

            await sync.Run(syncInfo.SynchronizationParameter, linkedToken.Token, progress).AnyContext();
        }
        catch (HttpRequestException e)
        {
            // A failure does not propagate: it is added to the parameter's exception bag and the
            // info is cancelled, so callers see the outcome on the info.
            syncInfo.SynchronizationParameter.AddException(e);
            syncInfo.Cancel();
        }
        catch (Exception e)
        {
            syncInfo.SynchronizationParameter.AddException(e);
            syncInfo.Cancel();
        }
        finally
        {
            // The header was added to the shared client, so it is removed here so that requests
            // made after the sync do not carry it.
            client.DefaultRequestHeaders.Remove(SyncDebugHeader);
            syncInfo.Finished = true;
            _currentSyncProcess.Clear();
            // Re-sending the current progress after Finished is set lets listeners observe the
            // finished state.
            syncInfo.AdvanceProgress(syncInfo.Progress);
        }

        // Runs after the finally block, so logging happens only once the stored process has been
        // cleared.
        LogExceptions(syncInfo.SynchronizationParameter.Exceptions);
    }

    /// <summary>
    /// Entity types that have no row yet in LastRepairSync go first. With entities A, B, C and rows
    /// for A and B, C is returned. When every type has a row, the least recently repaired one is
    /// chosen: rows A at 5, B at 2, C at 9 give B.
    /// </summary>
    public async Task<Type>? GetLastRepairSync(DbConnection userConnection)
    {
        var repairSyncTypes = await userConnection.Connection.Table<LastRepairSync>().ToListAsync().AnyContext();
        var repairedSet = repairSyncTypes.Select(e => e.SyncType).ToSet();
        var allEntitySet = _appEntityDefinition.Entities.Select(e => e.Type).ToSet();
        allEntitySet.ExceptWith(repairedSet);

        if (allEntitySet.Count > 0)
        {
            return allEntitySet.First();
        }

        var type = repairSyncTypes.OrderBy(types => types.LasRepairedAt).FirstOrDefault();

        // The oldest row names a type no longer defined; its row is deleted and null is returned,
        // so this run has no repair pass and the next call looks at the remaining rows.
        if (_appEntityDefinition.Entities.Any(e => e.Type == type!.SyncType) == false)
        {
            var name = type!.TypeName;
            await userConnection.Connection.Table<LastRepairSync>().DeleteAsync(e => e.TypeName == name).AnyContext();
            return null;
        }

        return type!.SyncType;
    }

    /// <summary>
    /// Only SynchronizationWorkerException entries are logged, and the index counts only those. A
    /// bag holding worker, other, worker logs indices 0 and 1.
    /// </summary>
    private static void LogExceptions(ConcurrentBag<Exception> exceptions)
    {
        Log.Verbose("Ausgabe aller Fehler des Entity-Syncs:");

        var i = 0;

        foreach (var exception in exceptions)
        {
            if (exception is SynchronizationWorkerException se)
            {
                Log.Warning("Tritt hier eine TaskCanceledException auf, hat eine Anfrage vermutlich zu lange gedauert.");
                Log.Error(se, $"Error mit Index [{i}] in Sync");
                i++;
            }
        }
    }

    /// <summary>
    /// Unwraps SynchronizationProcessException recursively, so a process exception wrapping an
    /// OperationCanceledException gives false, while any other exception gives true.
    /// </summary>
    private static bool ExceptionShouldBeLogged(Exception exception)
    {
        if (exception is OperationCanceledException)
        {
            return false;
        }

        if (exception is SynchronizationProcessException ex)
        {
            return ExceptionShouldBeLogged(ex.InnerException)!;
        }

        return true;
    }

    private SynchronizationParameter BuildSyncParameter(
        SynchronizationSettings settings,
        Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection,
        Type repairSyncType,
        SynchronizationDirection direction = SynchronizationDirection.Both)
    => new(direction, BuildSynchronizationSteps(settings, connection, repairSyncType));

    /// <summary>
    /// One step builder per entity type, each built against the same connection and repair type.
    /// </summary>
    private List<IEntitySynchronisationBuilder> BuildSynchronizationSteps(SynchronizationSettings settings,
        Prinonor.Common.Sqlite.Database.SQLiteAsyncConnectionExt connection, Type repairSyncType)
    {
        var entitiesToSync = GetEntitiesToSync(settings.EntitiesToSync);

        return entitiesToSync
        .Select(e => _appEntityDefinition.Get(e).GetSyncStepBuilder(connection, repairSyncType, false))
            .ToList();
    }

    private IEnumerable<Type> GetEntitiesToSync(List<Type>? entitiesToSync)
    {
        // Null or an empty list both mean every defined entity type is synced.
        if (entitiesToSync != null && entitiesToSync.Count > 0)
        {
            return entitiesToSync;
        }

        // get all entity types
        var entityDefinitions = _appEntityDefinition.Entities;

        return entityDefinitions.Select(e => e.Type).ToList();
    }

    public SynchronizationInfo? GetActiveSync()
    {
        return _currentSyncProcess.Peek();
    }

    public Task<DateTime?>? GetLastSuccessfulSyncDate()
    {
        return _userService.GetLastSuccessfulSyncDate();
    }

    public Task EnablePeriodicSynchronisation()
    {
        return Task.CompletedTask;
    }

    public void DisablePeriodicSynchronisation()
    {
        throw new NotImplementedException();
    }
}
