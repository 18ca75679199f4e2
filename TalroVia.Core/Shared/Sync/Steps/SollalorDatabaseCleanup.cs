/*
 * A synchronization step that removes soft-deleted rows. For each entity type in the app entity
 * definition, it finds that type's SQLite table and deletes rows whose DeletedAt column is set.
 * Errors are reported to Sentry and added to the parameter instead of thrown, and the same
 * parameter is returned.
 */
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using System;
using System.Threading;
using System.Threading.Tasks;
using Sentry;

namespace TalroVia.Core.Shared.Sync.Steps;

public class SollalorDatabaseCleanup : TaskFunction<SynchronizationParameter, SynchronizationParameter>
{
    private readonly IAppEntityDefinition _appEntityDefinition;
    private readonly SQLiteAsyncConnectionExt _connection;

    public SollalorDatabaseCleanup(
        SQLiteAsyncConnectionExt connection,
        IAppEntityDefinition appEntityDefinition)
    {
        _appEntityDefinition = appEntityDefinition;
        _connection = connection;
    }

    protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
    {
        var steps = new SteppedProgress(1, progress);
        steps.Start();

        try
        {
            await RemoveDeletedAtEntitiesFromDatabase();
        }
        catch (Exception e)
        {
            SentrySdk.CaptureMessage($"Error with deleting Entries marked with DeletedAt: {e}", SentryLevel.Error);
            parameter.AddException(e);
        }

        steps.Next();

        return parameter;
    }

    private async Task RemoveDeletedAtEntitiesFromDatabase()
    {
        var appEntities = _appEntityDefinition.Entities;
        foreach (var entity in appEntities)
        {
            // Reads the table name from the sqlite-net mapping, so it matches the table the
            // connection itself uses for that type.
            var mapping = _connection.GetConnection().GetMapping(entity.Type);
            var tableName = mapping.TableName;

            // nameof gives the column name DeletedAt, which is the property SyncEntity maps.
            var sql = $" DELETE FROM {tableName} WHERE {nameof(ISyncEntity.DeletedAt)} IS NOT NULL ";

            // Tables are cleaned one at a time. An exception on one ends the loop, so tables later
            // in the list keep their rows until the next run.
            await _connection.ExecuteAsync(sql);
        }
    }
}
