/*
 * Reports the network as always available and never raises NetworkChanged, so callers always see
 * an online state.
 */
using Prinonor.EntityModel.Synchronization.Services.Status;

namespace TalroVia.Core.Shared.Services.Sync;

public class SyncStatusService : IStatusService
{
    public bool IsInternetAvailable => true;

    public event EventHandler<NetworkEventArgs> NetworkChanged;
}
