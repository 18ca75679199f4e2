/*
 * Tracks the current user: sets it from an IAuthentication, fetches or removes the active user
 * data, and loads the user as an IUser.
 */
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.User
{
    public interface IUserService
    {
        Task SetCurrentUser(IAuthentication authentication);
        Task<ActiveUserData> GetCurrentActiveUser();

        /// <summary>
        /// Synchronous counterpart of GetCurrentActiveUser.
        /// </summary>
        ActiveUserData TryGetCurrentActiveUser();

        Task<IUser> GetCurrentUser();
        Task RemoveCurrentActiveUser();
        Task<IUser> GetDBUser();
    }
}
