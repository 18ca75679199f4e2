/*
 * Composes the synchronization steps into one TaskFunction over SynchronizationParameter, built
 * from settings, a Guid/long-keyed context, a SQLite connection and a repair sync type.
 */
using System;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.Settings;
using Prinonor.Common.Sqlite.Database;
using Prinonor.ContentModel.Threading;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps
{
    public interface ISyncChainBuilder
    {
        TaskFunction<SynchronizationParameter, SynchronizationParameter>  BuildSynchronizationSteps(SynchronizationSettings settings, SynchronizationContext<Guid, long> context, SQLiteAsyncConnectionExt connection, Type repairSyncType);
        /// <summary>
        /// Step descriptions are looked up by integer step number.
        /// </summary>
        string GetDescriptionForStep(int step);
    }
}
