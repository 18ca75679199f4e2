/*
 * Routes process-wide unhandled and unobserved task exceptions to Logger, turns LogEntry values
 * into UserLog rows tagged with the current user and device, and prunes the UserLog table. The
 * constructor subscribes to static events, so each instance adds its own handlers.
 */
using System;
using System.Threading.Tasks;
using Humanizer;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.DeviceInfo;
using Prinonor.EntityModel.Synchronization.Services.User;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public class ExceptionLogService : IExceptionLogService
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IUserService _userService;

        public ExceptionLogService(IDeviceInfoProvider deviceInfoProvider, IUserService userService)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _userService = userService;

            // Action<object> binds to the object overload; the next line's
            // Action<AggregateException> binds to the AggregateException overload.
            RegisterUnhandledExceptionHandler(LogUnhandledException);
            RegisterUnobservedTaskExceptionHandler(LogUnhandledException);
        }

        public static void RegisterUnhandledExceptionHandler(Action<object> handler)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => handler(e.ExceptionObject);
        }

        public static void RegisterUnobservedTaskExceptionHandler(Action<AggregateException> handler)
        {
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                // Exceptions already observed are skipped.
                if (!e.Observed) handler(e.Exception);
            };
        }

        public static void LogUnhandledException(Exception e)
        {
            Logger.Error(e.GetExceptionMessageForDisplay(), nameof(LogUnhandledException), 50);
        }

        public static void LogUnhandledException(object e)
        {
            Logger.Error(e.ToString(), nameof(LogUnhandledException), 53);
        }

        public static void LogUnhandledException(AggregateException e)
        {
            Logger.Error(e.GetExceptionMessageForDisplay(), nameof(LogUnhandledException), 56);
        }

        public async Task CleanLogsFromDatabase()
        {
            var connection = await _userService.GetUserConnection().AnyContext();

            // Example: run at 10:00 local time, the cutoff is 10:00 two days earlier.
            var deleteAllOlderThan = DateTimeOffset.Now - 2.Days();

            // Table and column names come from the SQLite-net mapping, so the raw SQL follows the
            // mapped names rather than the property names.
            var dateMapping = connection.Connection.GetMapping<UserLog>();
            var timestampColumnName = dateMapping.ColumnNameFromPropertyName(nameof(UserLog.Timestamp));
            var syncErrorColumnName = dateMapping.ColumnNameFromPropertyName(nameof(UserLog.SyncError));

            var query = $@"
DELETE FROM {dateMapping.TableName}
WHERE {timestampColumnName} < ? OR {syncErrorColumnName} is not null";

            // The cutoff binds to the single ? placeholder, inside a transaction.
            await connection.RunInTransaction(conn => conn.ExecuteAsync(query, deleteAllOlderThan)).AnyContext();
        }

        public object CreateLogEntry(LogEntry logEntry)
        {
            // With no active user, or none attached, UserId is stored as null.
            var activeUser = _userService.TryGetCurrentActiveUser();
            var userId = activeUser?.User?.UserId;

            return new UserLog
            {
                UserId = userId,
                Message = logEntry.Message,
                Caller = logEntry.Caller,
                LineNumber = logEntry.LineNumber,
                Path = logEntry.Path,
                Timestamp = logEntry.Timestamp,
                Severity = logEntry.Severity.ToString(),
                AppVersion = _deviceInfoProvider.GetAppVersion(),
                DeviceInfo = _deviceInfoProvider.GetDeviceInformationAsJson(),
                Id = Guid.NewGuid(),
                SyncStatus = "insert"
            };
        }
    }
}
