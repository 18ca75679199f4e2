/*
 * Loads blobs as streams from a remote location; a supplied function derives the location string
 * for each blob.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    public class RemoteBlobSource<TKey> : IBlobSource<TKey>
    {
        private readonly IRemoteLocation _remote;
        private readonly Func<IBlob<TKey>, string> _remoteLocationFunction;

        public RemoteBlobSource(IRemoteLocation remote, Func<IBlob<TKey>, string> remoteLocationFunction)
        {
            _remote = remote;
            _remoteLocationFunction = remoteLocationFunction;
        }

        /// <inheritdoc />
        public Task<Stream> LoadAsStream(IBlob<TKey> blob)
        {
            // The function runs on each call, so the location follows the blob's current
            // properties.
            return _remote.Load(_remoteLocationFunction.Invoke(blob));
        }
    }
}
