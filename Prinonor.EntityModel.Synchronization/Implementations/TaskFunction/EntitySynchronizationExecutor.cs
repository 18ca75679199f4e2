/*
 * Runs the synchronization workers of one entity in sequence, keeping only those whose direction
 * fits the run's requested direction. GetWorkersToExecute filters the parameter's worker list
 * through ModificationAllowed, and Execute then awaits each kept worker in list order, giving it a
 * sub-progress slice of a stepped progress. The same EntitySynchronizationParameter is passed to
 * every worker and returned unchanged, so workers share its state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   internal class EntitySynchronizationExecutor : TaskFunction<EntitySynchronizationParameter, EntitySynchronizationParameter>
   {
      protected override async Task<EntitySynchronizationParameter> Execute(EntitySynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
      {
         List<EntityWorker> syncWorkers = GetWorkersToExecute(parameter);

         // With no matching workers, no progress is started or reported, and the parameter is
         // returned as is.
         if (syncWorkers.Count > 0)
         {
            // One step per worker, so with 4 workers each one covers a quarter of the overall
            // progress.
            SteppedProgress steps = new SteppedProgress(syncWorkers.Count, progress);
            steps.Start();
            foreach (EntityWorker syncTask in syncWorkers)
            {
               SteppedSubProgress localProgress = new SteppedSubProgress(steps);
               // Workers are awaited one at a time, so a later worker sees whatever an earlier one
               // changed in the shared parameter.
               await syncTask.Run(parameter, ct, localProgress).AnyContext();
               steps.Next();
            }
         }

         return parameter;
      }

      private static List<EntityWorker> GetWorkersToExecute(EntitySynchronizationParameter parameter)
      {
         // Preallocated to the full worker count, because at most every worker passes the filter.
         List<EntityWorker> syncWorkers = new List<EntityWorker>(parameter.EntityWorkers.Count);
         foreach (EntityWorker worker in parameter.EntityWorkers)
         {
            if (ModificationAllowed(parameter.SyncParameter.SynchronizationDirection, worker.ModificationDirection))
            {
               syncWorkers.Add(worker);
            }
         }

         return syncWorkers;
      }

      /// <summary>
      /// Incoming and Outgoing runs keep only workers with the same direction, and Both keeps all
      /// workers. For example, an Incoming run skips an Outgoing worker. Any other enum value falls
      /// through to false and keeps none.
      /// </summary>
      private static bool ModificationAllowed(SynchronizationDirection syncDirection, SynchronizationDirection workerDirection)
      {
         switch (syncDirection)
         {
            case SynchronizationDirection.Incoming:
               return workerDirection == SynchronizationDirection.Incoming;
            case SynchronizationDirection.Outgoing:
               return workerDirection == SynchronizationDirection.Outgoing;
            case SynchronizationDirection.Both:
               return true;
         }

         return false;
      }
   }
}
