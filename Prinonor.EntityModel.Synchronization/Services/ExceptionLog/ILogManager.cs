/*
 * Reads logs from two sources: LogEntry items held in memory, returned synchronously, and UserLog
 * records loaded asynchronously from the database.
 */
using Prinonor.Common.Debugging.Log;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public interface ILogManager
    {
        List<LogEntry> GetAllInMemoryLogEntries();
        Task<List<UserLog>> GetAllDBUserLogs();
    }
}
