/*
 * Reports whether the internet is reachable and raises NetworkChanged for network changes.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Status
{
    public interface IStatusService
    {
        bool IsInternetAvailable { get; }

        event EventHandler<NetworkEventArgs> NetworkChanged;
    }
}
