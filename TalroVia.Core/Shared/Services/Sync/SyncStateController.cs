/*
 * Holds the sync progress as reactive properties for binding. Step callbacks set the state, the
 * percentage and a step label, and a final SynchronizationInfo sets the finished state.
 */
using TalroVia.Core.Shared.Enums;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Shared.Services.Sync;

public class SyncStateController : ReactiveObject
{
    [Reactive] public SyncState CurrentSyncState { get; set; }

    [Reactive] public string Description { get; set; }

    [Reactive] public double Progress { get; set; }

    public SyncStateController()
    {
        Description = DescriptionSyncResource.Sync;
    }

    public void SyncStepChanged(int currentStep, string description, int stepCount)
    {
        CurrentSyncState = SyncState.UpdateView;
        // For example, step 3 of 4 gives 300 / 4 = 75.0.
        Progress = (double)(currentStep * 100) / stepCount;
        Description = SetSyncStepDescription(description, currentStep, stepCount);
    }

    private string SetSyncStepDescription(string description, int step, int stepCount)
    {
        // A step past the count shows the description alone, or an empty string if it is null;
        // otherwise the label reads like "Loading (3/4)".
        return step > stepCount ? description ?? "" : $"{description} ({step}/{stepCount})";
    }

    public void CheckSyncStatus(SynchronizationInfo synchronizationInfo)
    {
        // Both checks run, so a finished sync that reports success and also has exceptions ends as
        // FinishedWithErrors. An unfinished or null info leaves the state unchanged.
        if (synchronizationInfo is { Finished: true, Success: true })
        {
            CurrentSyncState = SyncState.FinishedWithSuccess;
        }

        if (synchronizationInfo is { Finished: true, ExceptionCount: > 0 })
        {
            CurrentSyncState = SyncState.FinishedWithErrors;
        }
    }
}
