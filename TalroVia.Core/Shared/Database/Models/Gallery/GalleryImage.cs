/*
 * Holds one image's blob Id, copied from a GalleryEntity. A null entity leaves BlobId as
 * Guid.Empty, and there is no parameterless constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Gallery;

public class GalleryImage
{
    public GalleryImage(GalleryEntity entity)
    {
        if (entity != null)
        {
            BlobId = entity.BlobId;
        }
    }

    public Guid BlobId { get; set; }
}
