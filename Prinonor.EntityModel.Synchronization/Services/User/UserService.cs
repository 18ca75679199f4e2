/*
 * Tracks the signed-in user across two stores. The main database holds ActiveUser rows with their
 * tokens, and a per-user connection holds the user record and its roles. _currentActiveUser caches
 * the session: GetCurrentActiveUser fills it lazily from the newest stored login that has both
 * tokens, and SetCurrentUser sets it after a login. Subclasses decide how
 * PublishAuthenticationChangedEvent announces changes. It is raised when a session is restored,
 * when credentials are stored, and with null when authentication is cleared.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.Database;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.User
{
    using User = Prinonor.EntityModel.Synchronization.Models.Database.User.User;

    public abstract class UserService : IUserService
    {
        protected readonly IDatabaseService _databaseService;

        /// <summary>
        /// Stays null until a session is restored or set. Most members read it directly instead of
        /// loading it.
        /// </summary>
        protected ActiveUserData _currentActiveUser;

        public UserService(IDatabaseService databaseService)
        {
            _databaseService = databaseService.NotNull();
        }

        public virtual async Task<ActiveUserData> GetCurrentActiveUser()
        {
            // A failed restore leaves the cache null, so the next call queries the database again.
            if (_currentActiveUser == null)
            {
                _currentActiveUser = await TryInitActiveUser().AnyContext();
            }

            return _currentActiveUser;
        }

        protected async Task<ActiveUserData> TryInitActiveUser()
        {
            // Sorts by LastLogin descending and keeps only rows with both tokens non-null, so the
            // most recent usable login wins.
            var user = await (await _databaseService.MainConnection().AnyContext())
                .RunInTransaction(async c => await c.Table<ActiveUser>()
                    .OrderByDescending(it => it.LastLogin)
                    .Where(it => it.Token != null)
                    .Where(it => it.RefreshToken != null)
                    .FirstOrDefaultAsync()
                    .AnyContext())
                .AnyContext();

            if (user == null)
            {
                return null;
            }

            // The query only excluded nulls, so this also rejects empty or whitespace tokens.
            // Older rows are not tried as a fallback.
            if (string.IsNullOrWhiteSpace(user.RefreshToken) || string.IsNullOrWhiteSpace(user.Token))
            {
                return null;
            }

            var userData = await CheckUserForUserData(user)
                .AnyContext();

            if (userData != null)
            {
                // Only the tokens and ValidUntil are known from the stored row, so the event
                // carries no user object.
                PublishAuthenticationChangedEvent(new Authentication
                {
                    AccessToken = user.Token,
                    RefreshToken = user.RefreshToken,
                    AccessTokenExpiryDate = user.ValidUntil,
                    User = null
                });
            }

            return userData;
        }

        protected abstract void PublishAuthenticationChangedEvent(IAuthentication authentication);

        /// <summary>
        /// A login counts as valid only if the user's own database already holds a User row.
        /// Otherwise its connection is closed and no session is restored.
        /// </summary>
        private async Task<ActiveUserData> CheckUserForUserData(ActiveUser user)
        {
            var userConnection = await _databaseService.UserConnection(user.UserId)
                .AnyContext();

            var dbUser = await userConnection.Connection.Table<User>()
                .FirstOrDefaultAsync()
                .AnyContext();

            if (dbUser != null)
            {
                return CreateUserData(user, userConnection);
            }

            await _databaseService.CloseUserConnection(user.UserId)
                .AnyContext();

            return null;
        }

        protected async Task<ActiveUserData> CreateUserData(ActiveUser user)
        {
            var connection = await _databaseService.UserConnection(user.UserId)
                .AnyContext();

            return CreateUserData(user, connection);
        }

        protected ActiveUserData CreateUserData(ActiveUser user, DbConnection connection)
        {
            return new ActiveUserData
            {
                User = user,
                UserConnection = connection
            };
        }

        /// <summary>
        /// There are three cases. Null clears the session. Authentication without a user is a token
        /// update for the cached session. Authentication with a user is a new login that replaces
        /// the cache.
        /// </summary>
        public virtual async Task SetCurrentUser(IAuthentication authentication)
        {
            if (authentication == null)
            {
                AuthenticationIsNull();
                return;
            }

            if (authentication.User == null)
            {
                var existingUser = TryGetCurrentActiveUser();

                if (existingUser == null)
                {
                    Logger.Error("Could not set authentication of non existant user!");
                    return;
                }

                // Changes the cached ActiveUser in place, so the cache and the saved row hold the
                // same new tokens.
                authentication.ApplyToActiveUser(existingUser.User);

                await SaveActiveUser(existingUser.User)
                    .AnyContext();

                PublishAuthenticationChangedEvent(authentication);
                return;
            }

            var activeUser = authentication.ToActiveUser();
            // The cache is replaced before anything is saved. The order is: ActiveUser row into
            // the main database, then the user and roles into that user's database, then the
            // event.
            _currentActiveUser = await CreateUserData(activeUser).AnyContext();
            // The user must be the concrete User type; any other IUser implementation throws
            // InvalidCastException here.
            var currentUser = (User)authentication.User;
            var currentUserRoles = authentication.User.Roles;

            await SaveActiveUser(activeUser)
                .AnyContext();
            await SaveUserAndRolesToDb(_currentActiveUser.UserConnection, currentUser, currentUserRoles)
                .AnyContext();
            PublishAuthenticationChangedEvent(authentication);
        }
        
        public async Task SaveActiveUser(ActiveUser user)
        {
            // InsertOrReplace creates the row or overwrites the row with the same primary key, so
            // logging in again updates the existing record.
            await (await _databaseService.MainConnection().AnyContext())
                .RunInTransaction(c => c.InsertOrReplaceAsync(user))
                .AnyContext();
        }

        public virtual void AuthenticationIsNull()
        {
            _currentActiveUser = null;
            PublishAuthenticationChangedEvent(null);
        }

        /// <summary>
        /// Replaces the user row and all roles in one transaction. Every existing role is deleted
        /// first, so a null or empty list leaves no roles at all.
        /// </summary>
        public virtual Task SaveUserAndRolesToDb(DbConnection userConnection, IUser currentUser, System.Collections.Generic.List<UserRole> currentUserRoles)
        {
            return userConnection.RunInTransaction(async c =>
            {
                await c.InsertOrReplaceAsync(currentUser)
                    .AnyContext();

                await c.Table<UserRole>()
                    .DeleteAsync(_ => true)
                    .AnyContext();

                if (currentUserRoles?.Count > 0)
                {
                    await c.InsertAllAsync(currentUserRoles)
                        .AnyContext();
                }
            });
        }

        /// <summary>
        /// Returns the first User row with every stored role attached, or null when no user
        /// connection is available.
        /// </summary>
        public virtual async Task<IUser> GetCurrentUser()
        {
            var connection = await this
                .TryGetUserConnection()
                .AnyContext();

            if (connection == null)
            {
                return null;
            }

            var user = await connection.Connection.Table<User>()
                .FirstOrDefaultAsync()
                .AnyContext();

            user.Roles = await connection.Connection.Table<UserRole>()
                .ToListAsync()
                .AnyContext();

            return user;
        }

        /// <summary>
        /// Does not trigger a restore; before GetCurrentActiveUser or SetCurrentUser it returns
        /// null.
        /// </summary>
        public ActiveUserData TryGetCurrentActiveUser()
        {
            return _currentActiveUser;
        }

        /// <summary>
        /// Clears both tokens on the cached row and writes it to the main database, so the next
        /// restore skips this login. The in-memory cache itself is not cleared.
        /// </summary>
        public async Task RemoveCurrentActiveUser()
        {
            var connection = await _databaseService.MainConnection()
                .AnyContext();

            var activeUser = _currentActiveUser.User;
            activeUser.RefreshToken = null;
            activeUser.Token = null;

            await connection
                .RunInTransaction(conn => conn.UpdateAsync(activeUser))
                .AnyContext();
        }

        /// <summary>
        /// Unlike GetCurrentUser, this reads the User row without roles and uses only the cached
        /// session, never a restore.
        /// </summary>
        public virtual async Task<IUser> GetDBUser()
        {
            var activeUserData = TryGetCurrentActiveUser();
            if (activeUserData != null)
            {
                var userConn = await _databaseService.UserConnection(activeUserData.User.UserId)
                    .AnyContext();
                
                return await userConn.Connection.Table<User>().FirstOrDefaultAsync().AnyContext();
            }

            return null;
        }
    }
}
