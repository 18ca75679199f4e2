/*
 * Hands out asynchronous SQLite connections: a main one and per-user ones keyed by user Guid, with
 * a call to close a user's connection.
 */
using Prinonor.Common.Sqlite.Database;
using System;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public interface IDatabaseService
    {
        Task<DbConnection> MainConnection();
        Task<DbConnection> UserConnection(Guid userId);
        Task<DbConnection> GetCurrentUserConnection();
        Task CloseUserConnection(Guid userId);
    }
}
