/*
 * Declares blob handling: looking up a blob by optional id, saving its checksum, MIME type and
 * size, opening its content stream, and listing stored and uploaded blob ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;
using Prinonor.BlobStorage.Models;
using Prinonor.ContentModel.Progress;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public interface IBlobService
    {
        Task<Blob> GetBlobForId(Guid? id);

        Task Save(Guid id, string checksum, string mimetype, long size);

        Task<Stream> GetStreamForBlob(IBlob<Guid> blob);

        /// <summary>
        /// Concurrency defaults to 3; progress reporting and cancellation are optional.
        /// </summary>
        Task Sync(int concurrency = 3, IProgress<ProgressState> progress = null, CancellationToken ct = default(CancellationToken));

        IList<Guid> SuccessfullyUploadedBlobIds { get; }

        Task<List<Guid>> GetAllBlobs();
    }
}
