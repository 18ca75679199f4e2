using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Represents a blob sink where blobs are input-only.
    /// </summary>
    public interface IBlobSink<TKey>
    {
        /// <summary>
        /// Stores the blob from the source to this sink.
        /// </summary>
        /// <param name="blob">The blob.</param>
        /// <param name="blobInputStream">The stream to store as blob in this sink.</param>
        /// <param name="ct">A cancellation token to cancel the operation.</param>
        /// <returns>A task which contains the store operation.</returns>
        Task StoreFromStream(IBlob<TKey> blob, Stream blobInputStream, CancellationToken ct = default);

        /// <summary>
        /// Stores the blob from the source to this sink.
        /// </summary>
        /// <param name="blob">The blob.</param>
        /// <param name="blobSource">The blob source from which the blob's stream should be loaded.</param>
        /// <param name="ct">A cancellation token to cancel the operation.</param>
        /// <returns>A task which contains the store operation.</returns>
        Task StoreFromSource(IBlob<TKey> blob, IBlobSource<TKey> blobSource, CancellationToken ct = default);
    }
}
