/*
 * Holds the options of one synchronization request. Direction and the entity list are fixed at
 * construction, while concurrency and the two repair flags can be set and default to 2, true and
 * true.
 */
using System;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class SynchronizationSettings
    {
        public int Concurrency { get; set; } = 2;
        public bool WithRepairSync { get; set; } = true;
        public bool RepairAll { get; set; } = true;

        public SynchronizationSettings(SynchronizationDirection syncDirection = SynchronizationDirection.Both, List<Type> entitiesToSync = null)
        {
            SyncDirection = syncDirection;
            EntitiesToSync = entitiesToSync;
        }

        public SynchronizationDirection SyncDirection { get; }
        public List<Type> EntitiesToSync { get; }
    }
}
