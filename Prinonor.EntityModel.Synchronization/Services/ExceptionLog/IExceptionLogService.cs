/*
 * Creates an object from a LogEntry and asynchronously clears logs held in the database.
 */
using System.Threading.Tasks;
using Prinonor.Common.Debugging.Log;

namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public interface IExceptionLogService
    {
        object CreateLogEntry(LogEntry logEntry);
        Task CleanLogsFromDatabase();
    }
}
