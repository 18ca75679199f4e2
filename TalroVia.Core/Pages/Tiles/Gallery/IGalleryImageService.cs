/*
 * Contract for loading the images of a gallery view model; the returned list may be null.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Gallery;

namespace TalroVia.Core.Pages.Tiles.Gallery
{
    public interface IGalleryImageService
    {
        public Task<List<GalleryImage>?> GetGalleryImages(GalleryContentViewModel gallery);
    }
}
