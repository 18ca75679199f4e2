using System.IO;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// A file-system backed <see cref="IBlobSource{TKey}"/>.
    /// </summary>
    public class FileSystemBlobSource<TKey> : IBlobSource<TKey>
    {
        private readonly string _blobDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemBlobSource{TKey}"/> class.
        /// </summary>
        /// <param name="blobDirectory">The blob directory from which the blobs will be loaded as files.</param>
        public FileSystemBlobSource(string blobDirectory)
        {
            _blobDirectory = blobDirectory;
        }

        /// <inheritdoc />
        public Task<Stream> LoadAsStream(IBlob<TKey> blob)
        {
            // The file is opened synchronously, so a missing file throws from this call. The
            // returned stream belongs to the caller; FileSystemBlobSink disposes it.
            return Task.FromResult((Stream)File.OpenRead(GetBlobFile(blob)));
        }

        private string GetBlobFile(IBlob<TKey> blob)
        {
            // This naming matches FileSystemBlobSink, so a source and a sink on one directory
            // address the same file.
            return Path.Combine(_blobDirectory, blob.Id.ToString());
        }
    }
}
