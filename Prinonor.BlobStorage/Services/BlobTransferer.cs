using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Transfers <see cref="IBlob{TKey}"/>s between a <see cref="IBlobSource{TKey}"/> and <see cref="IBlobSink{TKey}"/>.
    /// </summary>
    public class BlobTransferer<TKey>
    {
        private readonly IBlobSource<TKey> _source;
        private readonly IBlobSink<TKey> _sink;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlobTransferer{TKey}"/> class.
        /// </summary>
        /// <param name="source">The source from which the blob streams should be loaded.</param>
        /// <param name="sink">The sink where the blob streams should be stored.</param>
        public BlobTransferer(IBlobSource<TKey> source, IBlobSink<TKey> sink)
        {
            _source = source;
            _sink = sink;
        }

        /// <summary>
        /// Transfers the specified blob from one source to another by transferring the underlying stream.
        /// </summary>
        /// <param name="blob">The blob.</param>
        /// <param name="ct">A cancellation token to cancel the operation.</param>
        /// <returns>A task which contains the transfer operation.</returns>
        public Task Transfer(IBlob<TKey> blob, CancellationToken ct = default)
        {
            // The sink drives the transfer: it pulls the stream from the source and stores it, so
            // source and sink never call each other. The sink must not be null, since it is used
            // here with no check.
            return _sink.StoreFromSource(blob, _source, ct);
        }
    }
}
