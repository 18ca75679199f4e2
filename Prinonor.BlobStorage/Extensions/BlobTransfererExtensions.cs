using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.BlobStorage.Services;

namespace Prinonor.BlobStorage.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="BlobTransferer{TKey}"/>.
    /// </summary>
    public static class BlobTransfererExtensions
    {
        /// <summary>
        /// Transfers the specified blobs from one source to another by transferring the underlying stream.
        /// </summary>
        /// <param name="transferer">The transferer to use.</param>
        /// <param name="blobs">The blobs.</param>
        /// <param name="ct">A cancellation token to cancel the operation.</param>
        /// <returns>A task which contains the transfer operation of all blobs.</returns>
        public static Task Transfer<TKey>(this BlobTransferer<TKey> transferer, IEnumerable<IBlob<TKey>> blobs, CancellationToken ct = default)
        {
            // Every transfer starts at once, with no limit on how many run together. WhenAll waits
            // for all of them and then faults with all their exceptions, so one failure does not
            // stop the rest. An empty sequence gives a task that is already complete.
            return Task.WhenAll(blobs.Select(blob => transferer.Transfer(blob, ct)));
        }

        /// <summary>
        /// Transfers the specified blobs from one source to another by transferring the underlying stream.
        /// </summary>
        /// <param name="transferer">The transferer to use.</param>
        /// <param name="blobs">The blobs.</param>
        /// <param name="ct">A cancellation token to cancel the operation.</param>
        /// <returns>A task which contains the transfer operation of all blobs.</returns>
        public static Task Transfer<TKey>(this BlobTransferer<TKey> transferer, CancellationToken ct, params IBlob<TKey>[] blobs)
        {
            // Works like the IEnumerable overload. The token comes first because a params array
            // must be the last parameter.
            return Task.WhenAll(blobs.Select(blob => transferer.Transfer(blob, ct)));
        }
    }
}
