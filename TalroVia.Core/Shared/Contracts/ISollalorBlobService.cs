/*
 * Blob operations keyed by Guid: deleting a blob, resolving its image path, and looking up its
 * MIME type.
 */
using System;
using System.Threading.Tasks;

namespace TalroVia.Core.Shared.Contracts;


public interface ISollalorBlobService
{ 
    Task Delete(Guid id);

    Task<string> GetImagePathFromBlobId(Guid id);

    Task<string> GetBlobMimeType(Guid blobId);
}
