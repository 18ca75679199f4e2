/*
 * States of a sync run, from idle through its start to its outcome, including two no-network
 * cases.
 */
namespace TalroVia.Core.Shared.Enums;

public enum SyncState
{
    Idle,
    UpdateView,
    SyncStarted,
    FinishedWithErrors,
    FinishedWithSuccess,
    NoNetWorkConnection,
    NoNetworkConnectionInitialSyncNeeded
}
