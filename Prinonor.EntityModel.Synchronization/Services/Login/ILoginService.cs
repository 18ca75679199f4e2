/*
 * Login overloads accept credentials, credentials plus extra values, or a ready
 * ILoginIdentification, and yield an IAuthentication; Logout ends the session.
 */
using Prinonor.EntityModel.Synchronization.Models.Login;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.Login
{
    public interface ILoginService
    {
        Task<IAuthentication> Login(string userName, string password);
        Task<IAuthentication> Login(string userName, string password, Dictionary<string, object> additionalValues);
        Task<IAuthentication> Login(ILoginIdentification loginId);
        /// <summary>
        /// The generic variant also takes a device name and returns a result type the caller
        /// chooses.
        /// </summary>
        Task<T> Login<T>(string email, string password, string deviceName, Dictionary<string, object> additionalValues);
        Task Logout();
    }
}
