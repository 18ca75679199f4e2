/*
 * Reads logs from two sources: the UserLog table of the current user's database, and an in-memory
 * log target set through the constructor or the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.User;
using Serilog;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.ExceptionLog
{
    public class LogManager : ILogManager
    {
        private readonly IUserService _userService;

        private InMemoryLogTarget _inMemoryLogTarget;

        public InMemoryLogTarget InMemoryLogTarget
        {
            get { return _inMemoryLogTarget; }
            set { _inMemoryLogTarget = value; }
        }

        public LogManager(IUserService userService)
        {
            _userService = userService;
        }

        public LogManager(IUserService userService, InMemoryLogTarget inMemoryLogTarget) : this(userService)
        {
            _inMemoryLogTarget = inMemoryLogTarget;
        }

        public async Task<List<UserLog>> GetAllDBUserLogs()
        {
            List<UserLog> userLogs = new List<UserLog>();

            try
            {
                var userConnection = await _userService.GetUserConnection().AnyContext();
                // With no user connection, the empty list is returned.
                if (userConnection != null)
                {
                    userLogs = await userConnection.Connection.Table<UserLog>().ToListAsync().AnyContext();
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Tabelle existiert noch nicht");
            }

            return userLogs;
        }

        public List<LogEntry> GetAllInMemoryLogEntries()
        {
            // Returns a copy, so later logging doesn't change it; the target must be set first.
            return _inMemoryLogTarget.Entries.ToList();
        }
    }
}
