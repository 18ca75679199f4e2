/*
 * A pluggable way to obtain a new authentication from a URL and the current authentication,
 * cancellable by token.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.Models.Login;

namespace Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies
{
    public interface IRefreshStrategy
    {
        Task<IAuthentication> Authenticate(string url, IAuthentication auth,
            CancellationToken cancellationToken);
    }
}
