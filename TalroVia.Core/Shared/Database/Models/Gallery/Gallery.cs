/*
 * Gallery model built from a sync entity. Only Id is copied, so Name stays null and Images empty
 * until set after construction.
 */
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Gallery;

public class Gallery
{
    public Guid Id { get; set; }

    public string? Name { get; set; }

    public List<GalleryImage> Images { get; set; } = [];

    public Gallery() { }
    public Gallery(GalleryEntity galleryEntity)
    {
        if (galleryEntity != null)
        {
            Id = galleryEntity.Id;
        }
    }
}
