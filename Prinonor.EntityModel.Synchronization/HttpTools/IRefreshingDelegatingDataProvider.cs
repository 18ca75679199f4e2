/*
 * Contract for a holder of the current authentication. It exposes the refresh URL and refresh
 * strategy, a Polly async policy and the remaining time until expiry, and it stamps outgoing HTTP
 * requests with credentials.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Polly;

namespace Prinonor.EntityModel.Synchronization.HttpTools
{
    public interface IRefreshingDelegatingDataProvider
    {
        Task<IAuthentication> GetAuthentication();
        void SetAuthentication(IAuthentication auth);
        Polly.AsyncPolicy Policy { get; }
        Action<IAuthentication> OnRefresh { get; set; }
        Task<string> GetRefreshUrl();
        IRefreshStrategy RefreshStrategy { get; }
        TimeSpan TimeUntilExpirationIn { get; }
        void Authenticate(HttpRequestMessage request, IAuthentication authentication);
    }
}
