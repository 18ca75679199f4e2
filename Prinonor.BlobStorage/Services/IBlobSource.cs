using System.IO;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Represents a blob source where blobs are output-only.
    /// </summary>
    public interface IBlobSource<TKey>
    {
        /// <summary>
        /// Loads the specified blob.
        /// </summary>
        /// <param name="blob">The blob.</param>
        /// <returns>A task which contains the output stream for the specified blob.</returns>
        Task<Stream> LoadAsStream(IBlob<TKey> blob);
    }
}
