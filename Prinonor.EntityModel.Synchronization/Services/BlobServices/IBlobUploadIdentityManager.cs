using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    /// <summary>
    /// Pending blob uploads are tracked as entities in the local database. The three single-delete
    /// methods remove one entry by identity, by blob or by blob id.
    /// </summary>
    public interface IBlobUploadIdentityManager
    {
        /// <summary>
        /// Create a DBEntity for every blob that can be found in the system.
        /// </summary>
        Task CreateBlobUploadEntities();

        /// <summary>
        /// Delete a blobUploadEntity if the blob was uploaded successfully.
        /// </summary>
        Task DeleteBlobUploadEntity(BlobUploadIdentity blobUploadIdentity);

        /// <summary>
        /// Returns a list of all BlobUploadEntities that are still in our local db.
        /// </summary>
        Task<IList<BlobUploadIdentity>> GetBlobUploadEntities();

        /// <summary>
        /// Deletes all current blob upload entities, usually after a successful upload.
        /// </summary>
        Task DeleteBlobUploadEntities();

        /// <summary>
        /// Deletes a blob upload entity by blob.
        /// </summary>
        Task DeleteBlobUploadEntityByBlob(Blob blob);

        /// <summary>
        /// Deletes a blob upload entity by blobId.
        /// </summary>
        Task DeleteBlobUploadEntityByBlobId(Guid blobId);
    }
}
