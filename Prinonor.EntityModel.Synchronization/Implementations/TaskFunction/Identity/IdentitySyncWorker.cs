/*
 * Brings local storage of one entity type in line with the remote side by comparing id and version
 * pairs. Remote, local and excluded ids load in parallel. Local entries are then walked, queuing a
 * download for changed versions and a delete for ids gone remotely, and every remote id left
 * unmatched is downloaded. Matched ids are removed from the shared remote map, so the local pass
 * must run before the missing-entity pass, and both operations are flushed last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Streaming;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Identity
{
    public class IdentitySyncWorker<T, Key, Version> : EntityWorker
        where T : class, ISynchronizable<Key, Version> 
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        private readonly IEntityIdentityFetcher<Key, Version> _remoteFetcher;
        private readonly IRemoteAdapter<T, Key, Version> _remoteAdapter;
        private readonly IEntityIdentityFetcher<Key, Version> _localFetcher;
        private readonly IIdRetriever _forbiddenIdRetriever;
        private readonly IStreamedOperation<T> _inserter;
        private readonly IKeyStreamedOperation<Key> _deleter;

        public IdentitySyncWorker(
            IEntityIdentityFetcher<Key, Version> remoteFetcher,
            IRemoteAdapter<T, Key, Version> remoteAdapter,
            IEntityIdentityFetcher<Key, Version> localFetcher,
            IIdRetriever forbiddenIdRetriever,
            IStreamedOperation<T> inserter,
            IKeyStreamedOperation<Key> deleter
        ) : base(SynchronizationDirection.Incoming)
        {
            _remoteFetcher = remoteFetcher;
            _remoteAdapter = remoteAdapter;
            _localFetcher = localFetcher;
            _forbiddenIdRetriever = forbiddenIdRetriever;
            _inserter = inserter;
            _deleter = deleter;
        }

        protected override async Task ExecuteInternal(EntitySynchronizationParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // Four steps, matching the four Next calls below.
            var steps = new SteppedProgress(4, progress);
            steps.Start();
            var data = await LoadIdentities(ct).AnyContext();
            steps.Next();
            await ProcessLocalEntities(data, parameter, ct).AnyContext();
            steps.Next();
            await ProcessLocallyMissingEntities(data.RemoteIdentities, parameter, ct).AnyContext();
            steps.Next();
            // Inserts are flushed before deletes, after all entities have been pushed.
            await _inserter.Flush().AnyContext();
            await _deleter.Flush().AnyContext();
            steps.Next();
        }

        private async Task<LoadedData> LoadIdentities(CancellationToken ct)
        {
            // No progress reporter is passed to the fetchers.
            var remoteTask = _remoteFetcher.FetchAllEntityIdentities(typeof(T), default, ct);
            var localTask = _localFetcher.FetchAllEntityIdentities(typeof(T), default, ct);
            var forbiddenTask = _forbiddenIdRetriever.Fetch<T, Key, Version>();

            await Task.WhenAll(remoteTask, localTask, forbiddenTask).AnyContext();
            // Checked after all three loads finish, so a cancellation during loading stops here
            // before any entity is processed.
            ct.ThrowIfCancellationRequested();
            
            var remoteIdentities = remoteTask.Result;
            var localIdentities = localTask.Result;
            var forbiddenIds = forbiddenTask.Result;

            // Excluded remote ids are dropped before the map is built, and ToDictionary throws
            // ArgumentException if the remote list repeats an id.
            var remoteIdentitiesById = remoteIdentities?.Where(i => !forbiddenIds.Contains(i.Id)).ToDictionary(e => e.Id);
            return new LoadedData(remoteIdentitiesById, localIdentities, forbiddenIds);
        }

        private async Task ProcessLocallyMissingEntities(Dictionary<Key, EntityIdentity<Key, Version>> remoteIdentitiesById, EntitySynchronizationParameter parameter, CancellationToken ct)
        {
            // Only remote ids not matched by a local entity remain here. Example: remote ids 1 at
            // v2, 2 at v1 and 3 at v1, local ids 1 at v1, 2 at v1 and 4 at v1, excluded id 3. Id 1
            // is downloaded, 2 is left alone, 4 is deleted and 3 was already dropped, so this loop
            // finds nothing left.
            foreach (var remote in remoteIdentitiesById.Values)
            {
                ct.ThrowIfCancellationRequested();
                await UpdateLocalEntity(remote, parameter, ct).AnyContext();
            }
        }

        private async Task ProcessLocalEntities(LoadedData data, EntitySynchronizationParameter parameter, CancellationToken ct)
        {
            foreach (var localEntity in data.LocalIdentities)
            {
                ct.ThrowIfCancellationRequested();

                // Excluded local entities are neither updated nor deleted.
                var shouldUpdateEntity = !data.ForbiddenIds.Contains(localEntity.Id);
                if (!shouldUpdateEntity) { continue; }

                var foundInRemote = data.RemoteIdentities.TryGetValue(localEntity.Id, out EntityIdentity<Key, Version> remote);
                if (foundInRemote)
                {
                    // Removing the match keeps ProcessLocallyMissingEntities from downloading it a
                    // second time.
                    data.RemoteIdentities.Remove(localEntity.Id);
                    // Any version difference triggers a download, whether the remote version is
                    // newer or older.
                    var versionsAreTheSame = remote.Version.Equals(localEntity.Version);
                    if (!versionsAreTheSame)
                    {
                        await UpdateLocalEntity(remote, parameter, ct).AnyContext();
                    }
                }
                else
                {
                    await _deleter.PushKey(localEntity.Id).AnyContext();
                    parameter.Statistics.AddDeleted(1);
                }
            }
        }

        private async Task UpdateLocalEntity(EntityIdentity<Key, Version> remote, EntitySynchronizationParameter parameter, CancellationToken ct)
        {
            // Makes one fetch per entity; the full entity from the remote adapter is pushed to the
            // inserter and counted as downloaded.
            var toSave = await _remoteAdapter.FetchEntity(remote.Id, ct).AnyContext();
            await _inserter.Push(toSave).AnyContext();
            parameter.Statistics.AddDownloaded(1);
        }

        /// <summary>
        /// Results of the parallel load for one run; the remote map is the only member changed
        /// after loading.
        /// </summary>
        private class LoadedData
        {
            public Dictionary<Key, EntityIdentity<Key, Version>> RemoteIdentities { get; }
            public IList<EntityIdentity<Key, Version>> LocalIdentities { get; }
            public ISet<Key> ForbiddenIds { get; }

            public LoadedData(Dictionary<Key, EntityIdentity<Key, Version>> remoteIdentities, IList<EntityIdentity<Key, Version>> localIdentities, ISet<Key> forbiddenIds)
            {
                RemoteIdentities = remoteIdentities;
                LocalIdentities = localIdentities;
                ForbiddenIds = forbiddenIds;
            }
        }
    }
}
