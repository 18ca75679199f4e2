/*
 * Contract for resolving the gallery behind a tile and for filling a gallery view model's content
 * asynchronously.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Gallery;

namespace TalroVia.Core.Pages.Tiles.Gallery
{
    public interface IGalleryTileService
    {
        public Task<Shared.Database.Models.Gallery.Gallery> GetGalleryFromTile(Tile tile);

        public Task FillGalleryContent(GalleryContentViewModel gallery);
    }
}
