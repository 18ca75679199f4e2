/*
 * Fetches the key and version of every remote entity of a type by paging through the snapshot
 * endpoint. The endpoint comes from that type's entity definition. The first page is requested
 * from the snapshot path, and each following page from the NextPageUrl of the previous one, until
 * that URL is blank. Cancellation is checked before each further page and once more after the
 * last.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Util;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Entity;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.EntityIdentityFetcher
{
    public class RemoteEntityIdentityFetcher<TKey, TVersion> : IEntityIdentityFetcher<TKey, TVersion>
        where TKey : IComparable, IComparable<TKey>, IEquatable<TKey>
        where TVersion : IComparable, IComparable<TVersion>, IEquatable<TVersion>
    {
        private readonly Dictionary<Type, EntityDefinition> _definitionsDictionary;
        private readonly JsonHttpClient _client;

        public RemoteEntityIdentityFetcher(Dictionary<Type, EntityDefinition> definitionsDictionary, JsonHttpClient client)
        {
            _definitionsDictionary = definitionsDictionary ?? throw new ArgumentNullException(nameof(definitionsDictionary));
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public async Task<IList<EntityIdentity<TKey, TVersion>>> FetchAllEntityIdentities(Type synchronizableType, IProgress<ISteppedProgressUpdate> progressReporter, CancellationToken cancellationToken)
        {
            var entityIdentities = await GetAllEntityIdentities(synchronizableType, cancellationToken).AnyContext();
            // A cancellation raised during the last request still discards the fully loaded
            // result.
            cancellationToken.ThrowIfCancellationRequested();
            return entityIdentities;
        }

        private async Task<List<EntityIdentity<TKey, TVersion>>> GetAllEntityIdentities(Type synchronizableType, CancellationToken cancellationToken)
        {
            // A type without an entry in the definitions dictionary throws KeyNotFoundException
            // here.
            var path = _definitionsDictionary[synchronizableType].Endpoint;
            var url = UrlPath.Combine(path, "snapshot");
            var page = await _client.GetParsed<EntityPage<EntityIdentity<TKey, TVersion>>>(url).AnyContext();
            // The reported total only presizes the list. A negative total would make the List
            // constructor throw.
            var entityIdentities = new List<EntityIdentity<TKey, TVersion>>(page.Total);
            entityIdentities.AddRange(page.Data);

            while (!string.IsNullOrWhiteSpace(page.NextPageUrl))
            {
                // Called before NextPageUrl is read, so the next request uses the URL as this call
                // leaves it.
                page.MakeUrlsHttps();

                cancellationToken.ThrowIfCancellationRequested();
                // Each page replaces the previous one, so the loop ends on the first page whose
                // NextPageUrl is null, empty or whitespace.
                page = await _client.GetParsed<EntityPage<EntityIdentity<TKey, TVersion>>>(page.NextPageUrl).AnyContext();
                entityIdentities.AddRange(page.Data);
            }
            return entityIdentities;
        }
    }
}
