using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.ExceptionLog;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps
{
    public class DatabaseFinalizerStep : TaskFunction<SynchronizationParameter, SynchronizationParameter>
    {
        protected readonly SQLiteAsyncConnectionExt _connection;
        protected readonly IExceptionLogService _exceptionLogService;
        protected readonly Type _repairSyncType;

        public DatabaseFinalizerStep(SQLiteAsyncConnectionExt connection, IExceptionLogService exceptionLogService, Type repairSyncType)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _exceptionLogService = exceptionLogService ?? throw new ArgumentNullException(nameof(exceptionLogService));
            _repairSyncType = repairSyncType;
        }

        protected override async Task<SynchronizationParameter> Execute(SynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // Four steps match the four stages below. Next is called after each stage so progress
            // reaches the last step when the work is done.
            var steps = new SteppedProgress(4, progress);
            steps.Start();
            await CleanLogs(parameter).AnyContext();
            steps.Next();
            await Optimize(parameter).AnyContext();
            steps.Next();
            // This runs after cleaning and optimizing but before vacuuming. A failure in the first
            // two, or any exception already recorded by earlier steps, prevents the success date.
            // A vacuum failure does not.
            await StoreLastSyncDate(parameter).AnyContext();
            steps.Next();
            await Vacuum(parameter).AnyContext();
            steps.Next();
            return parameter;
        }

        private async Task Vacuum(SynchronizationParameter parameter)
        {
            try
            {
                // VACUUM rebuilds the database file, which compacts it.
                await _connection.ExecuteAsync("vacuum").AnyContext();
            }
            catch (Exception e)
            {
                parameter.AddException(e);
            }
        }

        private async Task CleanLogs(SynchronizationParameter parameter)
        {
            try
            {
                await _exceptionLogService.CleanLogsFromDatabase().AnyContext();
            }
            catch (Exception e)
            {
                parameter.AddException(e);
            }
        }

        private async Task Optimize(SynchronizationParameter parameter)
        {
            try
            {
                await _connection.ExecuteAsync("pragma optimize").AnyContext();
            }
            catch (Exception e)
            {
                parameter.AddException(e);
            }
        }

        protected virtual async Task StoreLastSyncDate(SynchronizationParameter parameter)
        {
            // One local timestamp is shared by both records so they agree.
            var now = DateTime.Now;
            // The success date is written only when no exception at all has been recorded in the
            // parameter.
            if (parameter.Exceptions.Count == 0)
            {
                await _connection.InsertOrReplaceAsync(new LastSuccessfulSyncDate {Timestamp = now}).AnyContext();
            }

            // The repair record is written whether or not exceptions occurred. A null repair type
            // means no repair record.
            if (_repairSyncType != null)
            {
                await _connection.InsertOrReplaceAsync(new LastRepairSync {SyncType = _repairSyncType, LasRepairedAt = now}).AnyContext();
            }
        }
    }
}
