/*
 * Synchronized record that refers to a blob by its id and carries an id of its own.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Models.Database.Blob
{
    [EntitySchemaVersion(1)]
    public class BlobUploadIdentity : SyncEntity
    {
        public Guid BlobId { get; set; }

        public BlobUploadIdentity() 
        { 
        }

        public BlobUploadIdentity(Guid blobId)
        {
            BlobId = blobId;
            // Each call draws a new Guid, so two identities for the same blob get different Ids.
            Id = Guid.NewGuid();
        }
    }
}
