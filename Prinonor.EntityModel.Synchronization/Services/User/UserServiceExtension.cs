/*
 * Adds helpers to any IUserService that resolve the current active user and act on its per-user
 * connection. They return that connection or the user's id, run transactions on the connection,
 * check super admin rights and read the last successful sync time. Most helpers go through
 * GetCurrentActiveUser, so calling one may trigger a session restore.
 */
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.Database;
using System;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.User
{
    public static class IUserServiceExtension
    {
        public static async Task<DbConnection> GetUserConnection(this IUserService userService)
        {
            var currentUser = await userService
                .GetCurrentActiveUser()
                .AnyContext();

            // Both connection helpers have the same body and return null when no user is active;
            // the ?? null has no effect.
            return currentUser?.UserConnection ?? null;
        }

        public static async Task<DbConnection> TryGetUserConnection(this IUserService userService)
        {
            var currentUser = await userService
                .GetCurrentActiveUser()
                .AnyContext();

            return currentUser?.UserConnection ?? null;
        }

        /// <summary>
        /// Requires an active user. With none, reading .User throws NullReferenceException instead
        /// of returning an empty id.
        /// </summary>
        public static async Task<Guid> GetUserId(this IUserService userService)
        {
            var currentActiveUser = await userService
                .GetCurrentActiveUser()
                .AnyContext();

            return currentActiveUser.User.UserId;
        }

        /// <summary>
        /// Requires a user connection. The action runs inside a transaction on that user's
        /// database.
        /// </summary>
        public static async Task RunInUserTransaction(
            this IUserService userService, 
            Func<Common.Sqlite.Database.SQLiteAsyncConnectionExt, Task> action)
        {
            var transactionConnection = await userService
                .GetUserConnection()
                .AnyContext();

            await transactionConnection
                .RunInTransaction(action)
                .AnyContext();
        }

        public static async Task<T> RunInUserTransaction<T>(
            this IUserService userService,
            Func<Common.Sqlite.Database.SQLiteAsyncConnectionExt, Task<T>> action)
        {
            var transactionConnection = await userService
                .GetUserConnection()
                .AnyContext();

            return await transactionConnection
                .RunInTransaction(action)
                .AnyContext();
        }

        /// <summary>
        /// Goes through GetCurrentUser, so roles are loaded from the user database before
        /// IsSuperAdmin checks them.
        /// </summary>
        public static async Task<bool> IsCurrentUserSuperAdmin(this IUserService userService)
        {
            var user = await userService
                .GetCurrentUser()
                .AnyContext();

            return user.IsSuperAdmin();
        }

        public static async Task<bool> IsUserConnectionAvailable(this IUserService userService)
        {
            var conn = await userService.TryGetUserConnection().AnyContext();
            return conn != null;
        }

        /// <summary>
        /// Reads the first row of the sync-date table; returns null when the table is empty.
        /// Requires a user connection.
        /// </summary>
        public static async Task<DateTime?> GetLastSuccessfulSyncDate(this IUserService userService)
        {
            var userConnection = await userService
                .GetUserConnection()
                .AnyContext();

            return (await userConnection
                    .Connection
                    .Table<LastSuccessfulSyncDate>()
                    .FirstOrDefaultAsync()
                    .AnyContext())
                ?.Timestamp;
        }
    }
}
