/*
 * Holds the per-entity input shared by that entity's workers: the run-wide parameter, the worker
 * list and the entity statistics.
 */
using System.Collections.Generic;
using Prinonor.EntityModel.Synchronization.Stats;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class EntitySynchronizationParameter
   {
      public SynchronizationParameter SyncParameter { get; }

      public List<EntityWorker> EntityWorkers { get; }

      public IEntitySynchronizationStatistic Statistics { get; }

      public EntitySynchronizationParameter(SynchronizationParameter syncParameter, List<EntityWorker> entityWorkers, IEntitySynchronizationStatistic statistics)
      {
         SyncParameter = syncParameter;
         // A null list becomes an empty one, so the executor runs no workers instead of failing.
         EntityWorkers = entityWorkers ?? new List<EntityWorker>();
         Statistics = statistics;
      }
   }
}
