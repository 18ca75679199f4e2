using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.Common.Extensions;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Implements a file-system backed <see cref="IBlobSink{TKey}"/>.
    /// </summary>
    public abstract class FileSystemBlobSink
    {
        /// <summary>
        /// Default buffer size of <see cref="Stream.CopyToAsync(Stream)"/> or <see cref="Stream.CopyTo(Stream)"/>.
        /// </summary>
        public const int DefaultBufferSize = 4096;

        protected readonly string _blobDirectory;
        protected readonly int _bufferSize;

        /// <summary>
        /// The non-generic base holds DefaultBufferSize, so the constant can be named without a
        /// type argument.
        /// </summary>
        protected FileSystemBlobSink(string blobDirectory, int bufferSize)
        {
            _blobDirectory = blobDirectory;
            _bufferSize = bufferSize;
        }
    }

    /// <summary>
    /// Implements a file-system backed <see cref="IBlobSink{TKey}"/>.
    /// </summary>
    public class FileSystemBlobSink<TKey> : FileSystemBlobSink, IBlobSink<TKey>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemBlobSink{TKey}"/> class.
        /// </summary>
        /// <param name="blobDirectory">The blob directory in which the blobs will be stored as files.</param>
        /// <param name="bufferSize">Size of the buffer used in <see cref="Stream.CopyToAsync(Stream)"/> operations (uses <see cref="DefaultBufferSize"/>).</param>
        public FileSystemBlobSink(string blobDirectory, int bufferSize = DefaultBufferSize)
            : base(blobDirectory, bufferSize)
        {
        }

        /// <inheritdoc />
        public async Task StoreFromStream(IBlob<TKey> blob, Stream blobInputStream, CancellationToken ct = default)
        {
            string blobFile = GetBlobFile(blob);
            // The sink owns the input stream and disposes it even when the copy fails or is
            // cancelled.
            using (blobInputStream)
            using (var blobOutputStream = File.Open(blobFile, FileMode.Create))
            {
                // FileMode.Create truncates an existing file, so storing the same id again
                // overwrites it. A failed or cancelled copy leaves a partial file behind.
                await blobInputStream.CopyToAsync(blobOutputStream, _bufferSize, ct)
                    .ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task StoreFromSource(IBlob<TKey> blob, IBlobSource<TKey> blobSource, CancellationToken ct = default)
        {
            // LoadAsStream takes no token, so cancellation only takes effect once copying starts.
            var blobInputStream = await blobSource.LoadAsStream(blob)
                .ConfigureAwait(false);

            await StoreFromStream(blob, blobInputStream, ct).AnyContext();
        }

        private string GetBlobFile(IBlob<TKey> blob)
        {
            // The file name is Id.ToString(), so two ids with the same string form share one file.
            // FileSystemBlobSource must build names the same way for stored blobs to be read back.
            return Path.Combine(_blobDirectory, blob.Id.ToString());
        }
    }
}
