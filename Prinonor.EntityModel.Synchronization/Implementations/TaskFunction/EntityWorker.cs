/*
 * Base class for one synchronization step of an entity, tagged with the direction it modifies. The
 * executor filters workers by ModificationDirection. The sealed Execute runs the subclass's
 * ExecuteInternal and turns any exception into a SynchronizationWorkerException on the run-wide
 * exception bag. The parameter is returned whether the step succeeded or not.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Exceptions;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public abstract class EntityWorker : TaskFunction<EntitySynchronizationParameter, EntitySynchronizationParameter>
   {
      public SynchronizationDirection ModificationDirection { get; }

      protected abstract Task ExecuteInternal(EntitySynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress);

      protected EntityWorker(SynchronizationDirection modificationDirection)
      {
         ModificationDirection = modificationDirection;
      }

      /// <summary>
      /// Sealed, so subclasses supply only ExecuteInternal and cannot bypass the error capture.
      /// </summary>
      protected sealed override async Task<EntitySynchronizationParameter> Execute(EntitySynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
      {
         try
         {
            await ExecuteInternal(parameter, ct, progress).AnyContext();
         }
         catch (Exception exc)
         {
            // The worker instance is attached so the recorded error identifies which worker
            // failed.
            var ex = new SynchronizationWorkerException(this, "Could not Execute Synchronization!", exc);
            parameter.SyncParameter.AddException(ex);
         }

         return parameter;
      }
   }
}
