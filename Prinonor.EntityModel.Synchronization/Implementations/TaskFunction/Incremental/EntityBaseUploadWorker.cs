/*
 * Uploads every local entity of type T whose sync status matches one status chosen by
 * synchronization semantics. Subclasses supply the remote call, the statistic and the closing
 * step. ExecuteInternal loads the matching entities from the repository, then for each one calls
 * UploadChange and, if that does not throw, MarkStatistic. A failing entity is recorded on the
 * parameter and handed to the error setter, and the loop moves on to the next one. After the loop,
 * whether it was cancelled or not, Finish runs once and progress takes its last step.
 */
using System;
using System.Linq.Expressions;
using Prinonor.ContentModel.Progress;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using System.Threading;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Exceptions;
using Prinonor.EntityModel.Synchronization.Extensions;
using Prinonor.EntityModel.Synchronization.Stats;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public abstract class EntityBaseUploadWorker<T, Key, Version> : EntityWorker
                                                             where T : class, 
                                                                ISynchronizable<Key, Version>
                                                             where Key : IComparable, 
                                                                 IComparable<Key>, 
                                                                 IEquatable<Key>
                                                             where Version : IComparable, 
                                                                 IComparable<Version>, 
                                                                 IEquatable<Version>
    {
        private readonly IEntityRepository<T> _repository;
        private readonly IRemoteAdapter<T, Key, Version> _adapter;
        /// <summary>
        /// Chosen once at construction as the first status with the given semantics; only entities
        /// whose SyncStatus equals its Identifier are loaded for upload.
        /// </summary>
        private readonly SynchronizableStatus _statusToLoad;
        private readonly IEntitySynchronizationErrorSetter _errorSetter;

        protected EntityBaseUploadWorker( 
            SynchronizationDirection synchronizationDirection,
            ISynchronizationContext context,
            SynchronizationSemantics synchronizationSemantics)
            : base(synchronizationDirection)
        {
            _repository = context.EntityManager.RepositoryFor<T>().NotNull();
            _adapter = context.RemoteAdapterRegistry.RemoteAdapterFor<T, Key, Version>().NotNull();
            _statusToLoad = context.StatusConstraintsCollection.ConstraintsForSynchronizable<T>().EnforceFirstStatusWithSemantics(synchronizationSemantics).NotNull();
            _errorSetter = context.ErrorSetter.NotNull();
        }

        protected override async Task ExecuteInternal(
            EntitySynchronizationParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            var entities = await _repository
                .Fetch(e => e.SyncStatus == _statusToLoad.Identifier).AnyContext();

            // One step per entity plus one for Finish: with 3 entities the tracker has 4 steps,
            // three advanced in the loop and the last after Finish.
            var tracker = new SteppedProgress(entities.Count + 1, progress);
            tracker.Start();

            foreach (var i in entities)
            {
                // Breaking instead of throwing lets Finish still run, so subclasses get their
                // closing call for the entities already handled.
                if (ct.IsCancellationRequested)
                {   
                    break;
                }

                try
                {
                    await UploadChange(i, _adapter, ct).AnyContext();
                    // Reached only when UploadChange did not throw, so failed entities are not
                    // counted.
                    MarkStatistic(parameter.Statistics);
                }
                catch (Exception e)
                {
                    // The exception is collected rather than rethrown, so one bad entity does not
                    // stop the others.
                    parameter.SyncParameter.AddException(
                        new SynchronizationWorkerException(this, $"Could not Upload Change of {i}!", e));
                    await ApplyErrorToItem(parameter, i, e).AnyContext();
                }

                // Advanced for failed entities too, keeping the step count matched to the entity
                // count.
                tracker.Next();
            }

            await Finish().AnyContext();

            tracker.Next();
        }

        private async Task ApplyErrorToItem(EntitySynchronizationParameter parameter, T item, Exception e)
        {
            // The repository is written only when the setter returns true. A failure to persist is
            // collected as a process exception and not rethrown, so the upload loop keeps going.
            if (_errorSetter.SetSynchronizationError(item, e))
            {
                try
                {
                    await _repository.Update(item).AnyContext();
                }
                catch(Exception e2)
                {
                    parameter.SyncParameter.AddException(new SynchronizationProcessException($"Could not set the Synchronization error on {item}!", e2));
                }
            }
        }

        protected abstract void MarkStatistic(IEntitySynchronizationStatistic statistics);

        protected abstract Task UploadChange(T item, IRemoteAdapter<T, Key, Version> adapter, CancellationToken ct);

        protected abstract Task Finish();
    }
}
