/*
 * Stores blobs by posting their streams as form data to a location that a supplied function
 * derives from each blob. Only a 201 Created answer counts as success.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.Common.Net.Http;

namespace Prinonor.BlobStorage.Services
{
    public class RemoteBlobSink<TKey> : IBlobSink<TKey>
    {
        private readonly IRemoteLocation _remote;
        private readonly Func<IBlob<TKey>, string> _remoteLocationFunction;

        public RemoteBlobSink(IRemoteLocation remote, Func<IBlob<TKey>, string> remoteLocationFunction)
        {
            _remote = remote;
            _remoteLocationFunction = remoteLocationFunction;
        }

        /// <inheritdoc />
        public async Task StoreFromStream(IBlob<TKey> blob, Stream blobInputStream, CancellationToken ct = default)
        {
            // The stream is sent in a form field named content.
            System.Net.Http.HttpResponseMessage saveResponseMessage =
                await _remote.SaveAsFormData(_remoteLocationFunction.Invoke(blob), blobInputStream, "content");

            // Any other status, including 200 OK, throws an ApiException built from the response.
            if (saveResponseMessage.StatusCode != HttpStatusCode.Created)
            {
                throw new ApiException(saveResponseMessage);
            }
            saveResponseMessage.Dispose();
        }

        /// <inheritdoc />
        public async Task StoreFromSource(IBlob<TKey> blob, IBlobSource<TKey> blobSource, CancellationToken ct = default)
        {
            using Stream blobStream = await blobSource.LoadAsStream(blob);
            // The using declaration disposes the loaded stream once the upload finishes or fails.
            await StoreFromStream(blob, blobStream, ct);
        }
    }
}
