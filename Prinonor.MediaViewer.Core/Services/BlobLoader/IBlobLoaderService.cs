/*
 * Contract for fetching a blob by an optional Guid Id and opening its content as a stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.MediaViewer.Core.Services.BlobLoader
{
    public interface IBlobLoaderService
    {
        Task<Stream> GetStreamForBlob(IBlob<Guid> blob);
        Task<IBlob<Guid>> GetBlob(Guid? blobId);
    }
}
