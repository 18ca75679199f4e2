/*
 * Downloads remote entities of type T and stores them locally through two streamed operations.
 * ExecuteInternal first loads the set of ids that must not be overwritten and the stored maximum
 * version. It then asks the remote adapter for all entities, or only those after that version,
 * passing a nested handler. The handler skips entities whose Id is in the set, pushes those
 * carrying the deletion status to the deleter and all others to the inserter. Only after the
 * adapter call returns are both streams flushed and the version returned by the adapter saved as
 * the new maximum.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.Exceptions;
using System.Threading;
using Prinonor.EntityModel.Synchronization.Extensions;
using Prinonor.Common;
using Nito.AsyncEx.Synchronous;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public class EntityDownloadWorker<T, Key, Version> : EntityWorker
                                                    where T : class, 
                                                        ISynchronizable<Key, Version>
                                                    where Key : IComparable, 
                                                        IComparable<Key>, 
                                                        IEquatable<Key>
                                                    where Version : IComparable, 
                                                        IComparable<Version>, 
                                                        IEquatable<Version>
    {
        private readonly ISynchronizationContext _context;
        private readonly IIdRetriever _nonUpdatableIdRetriever;
        private readonly IStreamedOperation<T> _inserter;
        private readonly IStreamedOperation<T> _deleter;
        private readonly IRemoteAdapter<T, Key, Version> _remoteAdapter;
        /// <summary>
        /// Status whose Identifier marks a downloaded entity for local deletion; chosen as the
        /// first status with Deletion semantics.
        /// </summary>
        private readonly SynchronizableStatus _deletionStatus;

        public EntityDownloadWorker(
            ISynchronizationContext context, 
            IIdRetriever nonUpdatableIdRetriever,
            IStreamedOperation<T> inserter,
            IStreamedOperation<T> deleter) 
            : base(SynchronizationDirection.Incoming)
        {
            _context = context;
            _nonUpdatableIdRetriever = nonUpdatableIdRetriever;
            _inserter = inserter;
            _deleter = deleter;

            _remoteAdapter = context.RemoteAdapterRegistry.RemoteAdapterFor<T, Key, Version>().NotNull();
            _deletionStatus = context.StatusConstraintsCollection
                .ConstraintsForSynchronizable<T>()
                .EnforceFirstStatusWithSemantics(SynchronizationSemantics.Deletion)
                .NotNull();
        }

        protected override async Task ExecuteInternal(
            EntitySynchronizationParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            // Loaded once before the download, so the skip set does not change while entities
            // arrive.
            var ids = await _nonUpdatableIdRetriever.Fetch<T, Key, Version>().AnyContext();

            var downloader = new EntityDownloader(this, parameter, _deletionStatus, ids, _inserter, _deleter, progress);
            var maxVersion = await _context.VersionStorage.GetCurrentMaxVersion<T, Version>(ct).AnyContext();
            var newVersion = await FetchAllEntities(downloader, maxVersion, ct).AnyContext();
            
            // Flushing before saving the version means the maximum only advances after every
            // pushed entity has been flushed. If the fetch or a flush throws, the old version
            // stays, and the next run fetches the same range again.
            await downloader.Finish().AnyContext();
            await _context.VersionStorage.SetCurrentMaxVersion<T, Version>(newVersion, ct).AnyContext();
        }

        private Task<Version> FetchAllEntities(EntityDownloader downloader, Version maxVersion, CancellationToken ct)
        {
            // The default value of Version stands for no previous download. For a numeric version,
            // a stored 0 triggers a full fetch, and any other value an incremental fetch after it.
            return Equals(maxVersion, default(Version))
                ? _remoteAdapter.FetchAllEntities(downloader, ct)
                : _remoteAdapter.FetchAllEntitiesAfterVersion(maxVersion, downloader, ct);
        }

        /// <summary>
        /// Callback target for the adapter: it routes each fetched entity and reports progress,
        /// holding the worker only to name it in collected exceptions.
        /// </summary>
        private class EntityDownloader : IEntityFetchedHandler<T, Key, Version>
        {
            private readonly EntityWorker _owner;
            private readonly EntitySynchronizationParameter _parameter;
            private readonly SynchronizableStatus _deletionStatus;
            private readonly IStreamedOperation<T> _inserter;
            private readonly IStreamedOperation<T> _deleter;
            private readonly ISet<Key> _nonUpdatableIds;
            private readonly IProgress<ProgressState> _progress;

            public EntityDownloader(
                EntityWorker owner,
                EntitySynchronizationParameter parameter,
                SynchronizableStatus deletionStatus,
                ISet<Key> nonUpdatableIds,
                IStreamedOperation<T> inserter,
                IStreamedOperation<T> deleter,
                IProgress<ProgressState> progress)
            {
                _parameter = parameter;
                _owner = owner ?? throw new ArgumentNullException(nameof(owner));
                _deletionStatus = deletionStatus.NotNull();
                _inserter = inserter.NotNull();
                _deleter = deleter.NotNull();
                _nonUpdatableIds = nonUpdatableIds.NotNull();
                _progress = progress.NotNull();
            }

            public void UpdateCount(int current, int total)
            {
                _progress.Report(new ProgressState(current, total));
            }
    
            /// <summary>
            /// Entities are processed one after another, each awaited before the next starts.
            /// </summary>
            public async Task EntitiesFetched(IEnumerable<T> newEntities, CancellationToken cancellationToken)
            {
                foreach (var newEntity in newEntities)
                {
                    await EntityFetched(newEntity, cancellationToken).AnyContext();
                }
            }

            public async Task EntityFetched(T newEntity, CancellationToken cancellationToken)
            {
                // A skipped entity is neither pushed nor counted, but cancellation is still
                // checked for it.
                if (!_nonUpdatableIds.Contains(newEntity.Id))
                {
                    try
                    {
                        if (newEntity.SyncStatus == _deletionStatus.Identifier)
                        {
                            await Delete(newEntity).AnyContext();
                            _parameter.Statistics.AddDeleted(1);
                        }
                        else
                        {
                            await Update(newEntity).AnyContext();
                            _parameter.Statistics.AddDownloaded(1);
                        }
                        
                    }
                    catch (Exception e)
                    {
                        // A failed push is collected, and the download continues with the next
                        // entity.
                        _parameter.SyncParameter.AddException(
                            new SynchronizationWorkerException(
                                _owner, $"Could not store entity {newEntity} locally after remote download!", e));
                    }
                }

                // Unlike the upload loop, cancellation throws here. Unless the adapter catches it,
                // the fetch ends with that exception, and neither Finish nor the version update
                // runs.
                cancellationToken.ThrowIfCancellationRequested();
            }

            private Task Delete(T newEntity)
            {
                return _deleter.Push(newEntity);
            }

            private Task Update(T newEntity)
            {
                return _inserter.Push(newEntity);
            }

            public Task Finish()
            {
                // Both flushes start together; the returned task completes when both have finished
                // and faults if either one does.
                return Task.WhenAll(_deleter.Flush(), _inserter.Flush());
            }
        }
    }
}
