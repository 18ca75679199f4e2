/*
 * Starts full or base synchronizations, each returning a SynchronizationInfo, reports the active
 * one, toggles periodic synchronization and reads the last successful sync date, which may be
 * null.
 */
using System;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public interface ISynchronizationService
    {
        Task<SynchronizationInfo> RequestSync(SynchronizationSettings settings = null);
        Task<SynchronizationInfo> RequestBaseSync();
        SynchronizationInfo GetActiveSync();
        Task EnablePeriodicSynchronisation();
        void DisablePeriodicSynchronisation();
        Task<DateTime?> GetLastSuccessfulSyncDate();
    }
}
