/*
 * Tracks the signed-in user. The active user and its tokens live in the main database, while the
 * user's profile and roles live in a per-user database reached through a user connection. The
 * current user is cached in _currentActiveUser: GetCurrentActiveUser fills it lazily,
 * SetCurrentUser sets it directly, and a null authentication or RemoveCurrentActiveUser clears it.
 * Token refreshes change that cached record and write it back to the main database with
 * insert-or-replace.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Shared.Services.Sync;

public class SollalorUserService : IUserService
{
    private readonly IDatabaseService _databaseService;
    /// <summary>
    /// Null means no user is loaded. A null result from initialization is not cached, so the next
    /// GetCurrentActiveUser call queries the database again.
    /// </summary>
    private ActiveUserData _currentActiveUser;

    public SollalorUserService(IDatabaseService databaseService)
    {
        _databaseService = databaseService.NotNull();
    }

    public async Task<ActiveUserData> GetCurrentActiveUser()
    {
        // ??= assigns only while the cache is null, so once a user is found the database is not
        // queried again until the cache is cleared.
        _currentActiveUser ??= await TryInitActiveUser().AnyContext();
        return _currentActiveUser;
    }

    private async Task<ActiveUserData> TryInitActiveUser()
    {
        var mainConnection = await _databaseService.MainConnection().AnyContext();
        // Picks the row with the latest LastLogin among rows that hold both tokens. Rows cleared
        // by RemoveCurrentActiveUser are skipped because their tokens are null.
        var user =
            await mainConnection.RunInTransaction<ActiveUser>(c => c
                .Table<ActiveUser>()
                .OrderByDescending(it => it.LastLogin)
                .Where(it => it.Token != null)
                .Where(it => it.RefreshToken != null)
                .FirstOrDefaultAsync()).AnyContext();
        return await CheckUserForUserData(user).AnyContext();
    }

    private async Task<ActiveUserData> CheckUserForUserData(ActiveUser user)
    {
        // Empty or whitespace tokens are also rejected here, even though the query only excluded
        // nulls.
        if (!AreUserDataValid(user))
            return null;
        var userConnection = await _databaseService.UserConnection(user.UserId).AnyContext();
        var dbUser = await userConnection.Connection
            .Table<Prinonor.EntityModel.Synchronization.Models.Database.User.User>()
            .FirstOrDefaultAsync().AnyContext();
        // A user database without a User row counts as unusable: its connection is closed and no
        // user is returned, so the cache stays empty.
        if (dbUser != null) return CreateUserData(user, userConnection);
        await _databaseService.CloseUserConnection(user.UserId).AnyContext();
        return null;
    }

    private static bool AreUserDataValid(ActiveUser user)
    {
        if (user == null) return false;
        if (string.IsNullOrWhiteSpace(user.RefreshToken) || string.IsNullOrWhiteSpace(user.Token)) return false;
        return true;
    }

    private async Task<ActiveUserData> CreateUserData(ActiveUser user)
    {
        var userConnection = await _databaseService.UserConnection(user.UserId).AnyContext();
        return CreateUserData(user, userConnection);
    }

    private static ActiveUserData CreateUserData(ActiveUser user, DbConnection connection)
    {
        return new ActiveUserData { User = user, UserConnection = connection };
    }

    public async Task SetCurrentUser(IAuthentication authentication)
    {
        // A null authentication only clears the cache; the stored active user row keeps its
        // tokens.
        if (authentication == null)
        {
            AuthenticationIsNull();
            return;
        }

        if (authentication.User == null)
        {
            // Without a user, the authentication only updates the tokens of a user that is already
            // cached. The database is not consulted, so an error is logged if nothing is cached
            // yet.
            var activeUser = TryGetCurrentActiveUser();
            if (activeUser == null) Logger.Error("Could not set authentication of non existant user!");
            else
            {
                authentication.ApplyToActiveUser(activeUser.User);
                await SaveActiveUser(activeUser.User).AnyContext();
            }
        }
        else
        {
            // The cache is set before saving so that it holds the user connection used for the
            // profile write below. The active user goes to the main database, and the profile and
            // roles go to the user database.
            var user = authentication.ToActiveUser();
            _currentActiveUser = await CreateUserData(user).AnyContext();
            var currentUser = authentication.User;
            var currentUserRoles = authentication.User.Roles;
            await SaveActiveUser(user).AnyContext();
            await SaveUserAndRolesToDb(_currentActiveUser.UserConnection, currentUser, currentUserRoles).AnyContext();
        }
    }

    public async Task SaveActiveUser(ActiveUser user)
    {
        var mainConnection = await _databaseService.MainConnection().AnyContext();
        await mainConnection.RunInTransaction(async c => await c.InsertOrReplaceAsync(user)).AnyContext();
    }


    private void AuthenticationIsNull()
    {
        _currentActiveUser = null;
    }

    public async Task UpdateAuthenticationTokenOnActiveUserInMainDb(Authentication authentication)
    {
        var userWithRefreshedTokens = authentication.ToActiveUser();
        // Only ValidUntil, RefreshToken and Token are taken from the refreshed authentication; the
        // cached user keeps its other fields and is saved back.
        var currentActiveUser = await UpdateCurrentActiveUserWithNewToken(userWithRefreshedTokens).ConfigureAwait(false);
        await SaveActiveUser(currentActiveUser.User).ConfigureAwait(false);
    }

    private async Task<ActiveUserData> UpdateCurrentActiveUserWithNewToken(ActiveUser userWithRefreshedTokens)
    {
        var currentActiveUser = await GetCurrentActiveUser().ConfigureAwait(false);
        currentActiveUser.User.ValidUntil = userWithRefreshedTokens.ValidUntil;
        currentActiveUser.User.RefreshToken = userWithRefreshedTokens.RefreshToken;
        currentActiveUser.User.Token = userWithRefreshedTokens.Token;
        return currentActiveUser;
    }

    public static Task SaveUserAndRolesToDb(DbConnection userConnection, IUser currentUser,
        List<UserRole> currentUserRoles)
    {
        // A null connection yields a completed task and writes nothing. Roles are replaced as a
        // whole: every stored UserRole is deleted and then the given list is inserted, so a null
        // or empty list leaves the table empty.
        return userConnection?.RunInTransaction(async c =>
        {
            await c.InsertOrReplaceAsync(currentUser).AnyContext();
            await c.Table<UserRole>().DeleteAsync(_ => true).AnyContext();
            if (currentUserRoles?.Count > 0) await c.InsertAllAsync(currentUserRoles).AnyContext();
        }) ?? Task.CompletedTask;
    }

    public async Task<IUser> GetCurrentUser()
    {
        var connection = await this.TryGetUserConnection().AnyContext();
        if (connection == null) return null;
        // Reads the first User row and attaches every stored role to it.
        var user = await connection.Connection.Table<Prinonor.EntityModel.Synchronization.Models.Database.User.User>()
            .FirstOrDefaultAsync().AnyContext();
        user.Roles = await connection.Connection.Table<UserRole>().ToListAsync().AnyContext();
        return user;
    }

    public ActiveUserData TryGetCurrentActiveUser()
    {
        return _currentActiveUser;
    }

    public async Task RemoveCurrentActiveUser()
    {
        var mainConnection = await _databaseService.MainConnection().AnyContext();
        // With nothing cached this does nothing. Otherwise the tokens are nulled and the row is
        // updated rather than deleted, so the user stays in the main database but
        // TryInitActiveUser will no longer select it.
        if (_currentActiveUser != null)
        {
            var activeUser = _currentActiveUser.User;
            activeUser.RefreshToken = null;
            activeUser.Token = null;
            await mainConnection.RunInTransaction(async conn => await conn.UpdateAsync(activeUser)).AnyContext();
            _currentActiveUser = null;
        }
    }

    /// <summary>
    /// Gives the same result as GetCurrentUser.
    /// </summary>
    public Task<IUser> GetDBUser()
    {
        return GetCurrentUser();
    }
}
