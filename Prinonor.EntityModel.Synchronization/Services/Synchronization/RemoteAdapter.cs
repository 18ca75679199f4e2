/*
 * Talks to a remote entity endpoint over JSON HTTP. Single-entity fetch, insert, update and delete
 * go to the entity URI or to that URI plus the id. The sync fetches read a paged listing: Fetch
 * loads the first page, and if it has data, ExecuteFetchProcess follows NextPageUrl and pushes
 * each page into a bounded queue. At the same time StartFetchConsumer drains that queue into the
 * fetched handler. Both fetch methods return the highest version seen.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Util;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Nito.AsyncEx;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class RemoteAdapter<T, TKey> : IRemoteAdapter<T, TKey, long> where T : class, ISynchronizable<TKey, long> where TKey : IComparable, IComparable<TKey>, IEquatable<TKey>
    {
        /// <summary>
        /// At most two pages wait in the queue. When it is full, EnqueueAsync waits, so downloading
        /// stays no more than two pages ahead of the handler.
        /// </summary>
        private const int _downloadBufferSize = 2;
        private readonly JsonHttpClient _client;
        private readonly string _entityUri;

        public RemoteAdapter(JsonHttpClient client, string entityUri)
        {
            _client = client.NotNull(nameof(client));
            _entityUri = entityUri;
        }

        public async Task<bool> Delete(T entity, CancellationToken cancellationToken)
        {
            string uri = UrlPath.Combine(_entityUri, entity.Id.ToString());
            HttpResponseMessage httpResponse = await _client.Delete(uri, cancellationToken).AnyContext();

            // A non-success status comes back as false instead of being thrown from here.
            return httpResponse.IsSuccessStatusCode;
        }

        public Task<long> FetchAllEntities(IEntityFetchedHandler<T, TKey, long> fetchedHandler, CancellationToken cancellationToken)
        {
            string url = UrlPath.Combine(_entityUri, "sync");
            // Version 0 is used both for the listing without a version query and as the value
            // returned when nothing comes back.
            return Fetch(0, fetchedHandler, url, cancellationToken);
        }

        public Task<long> FetchAllEntitiesAfterVersion(long version, IEntityFetchedHandler<T, TKey, long> fetchedHandler, CancellationToken cancellationToken)
        {
            string url = UrlPath.Combine(_entityUri, $"sync?version={version}");
            return Fetch(version, fetchedHandler, url, cancellationToken);
        }

        private async Task<long> Fetch(long version, IEntityFetchedHandler<T, TKey, long> fetchedHandler, string url, CancellationToken cancellationToken)
        {
            var firstPage = await _client.GetParsed<EntityPage<T>>(url, cancellationToken).AnyContext();

            // An empty first page or a cancelled token skips the pipeline, and the passed-in
            // version is returned unchanged.
            if (firstPage.Data.Count > 0 && !cancellationToken.IsCancellationRequested)
            {
                version = await ExecuteFetchProcess(version, firstPage, fetchedHandler, cancellationToken).AnyContext();
            }

            return version;
        }

        private async Task<long> ExecuteFetchProcess(long version, EntityPage<T> firstPage,
            IEntityFetchedHandler<T, TKey, long> fetchedHandler, CancellationToken cancellationToken)
        {
            var queue = new AsyncProducerConsumerQueue<EntityPage<T>>(_downloadBufferSize);

            // The consumer starts before the first enqueue, so pages are handled while later ones
            // are still downloading.
            var fetchedHandlerTask = StartFetchConsumer(queue, fetchedHandler, cancellationToken);

            try
            {
                var page = firstPage;

                while (page?.Data.Count > 0 && !cancellationToken.IsCancellationRequested)
                {
                    page.MakeUrlsHttps();
                    // The version only grows. With input 40 and pages whose MaxVersion is 45,
                    // missing, then 52, it goes 45, 45 (a missing value counts as 0), then 52.
                    version = Math.Max(FindVersion(page), version);

                    var enqueued = queue.EnqueueAsync(page, cancellationToken);
                    // the consumer has ended (failed): nobody takes the pages any more
                    if (await Task.WhenAny(enqueued, fetchedHandlerTask).AnyContext() != enqueued) break;

                    // Besides this check, the loop also ends on cancellation, on a later page that
                    // is null or empty, or when the consumer finishes first.
                    if (string.IsNullOrWhiteSpace(page.NextPageUrl) || cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    page = await _client.GetParsed<EntityPage<T>>(page.NextPageUrl, cancellationToken).AnyContext();
                }
            }
            finally
            { 
                // Completing the queue lets the consumer drain the remaining pages and then leave
                // its loop. Awaiting the consumer makes sure every queued page was handled before
                // the version is returned, and any exception from the handler surfaces here.
                queue.CompleteAdding();
                await fetchedHandlerTask.AnyContext();
            }

            return version;
        }

        private static long FindVersion(EntityPage<T> page)
        {
            return page.MaxVersion.GetValueOrDefault();
        }

        private async Task StartFetchConsumer(AsyncProducerConsumerQueue<EntityPage<T>> queue, IEntityFetchedHandler<T, TKey, long> fetchedHandler, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                EntityPage<T>? page;

                try
                {
                    page = await queue.DequeueAsync(cancellationToken).AnyContext();
                }
                catch
                {
                    // DequeueAsync throws once the queue is completed and empty, or on
                    // cancellation, and either case ends the consumer quietly.
                    break;
                }

                fetchedHandler.UpdateCount(page.CurrentPage, page.LastPage);
                await fetchedHandler.EntitiesFetched(page.Data, cancellationToken).AnyContext();
            }
        }

        public Task<T> FetchEntity(TKey identity, CancellationToken cancellationToken)
        {
            return _client.GetParsed<T>(PathWthId(identity), cancellationToken);
        }

        public Task<T> Insert(T entity, CancellationToken cancellationToken)
        {
            return _client.PostParsed<T>(_entityUri, entity, cancellationToken);
        }

        public Task<T> Update(T entity, CancellationToken cancellationToken)
        {
            return _client.PutParsed<T>(PathWthId(entity.Id), entity, cancellationToken);
        }

        /// <summary>
        /// The id text is added as a path segment for fetch and update, and Delete builds the same
        /// path inline.
        /// </summary>
        private string PathWthId(TKey identity)
        {
            return UrlPath.Combine(_entityUri, identity.ToString());
        }
    }
}
