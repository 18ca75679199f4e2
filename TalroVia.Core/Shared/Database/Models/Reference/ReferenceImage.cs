/*
 * Holds the blob Id of a reference image. The only constructor takes an entity, and a null one
 * leaves BlobId as Guid.Empty.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class ReferenceImage
{
    public ReferenceImage(ReferenceImageEntity entity)
    {
        if (entity != null)
        {
            BlobId = entity.BlobId;
        }
    }

    public Guid BlobId { get; set; }
}
