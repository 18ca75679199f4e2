/*
 * Supplies gallery data for tiles: it reads a tile's gallery record from the user's synchronized
 * repository and fills a gallery view model's image list on first request by turning each image's
 * blob id into an image path through the blob service.
 */
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.ObjectModel;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Gallery;
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Pages.Tiles.Gallery;

public class GalleryTileService : IGalleryTileService
{
    private readonly IUserService _userService;
    private readonly ISollalorBlobService _sollalorBlobService;
    private readonly IGalleryImageService _galleryImageService;

    public GalleryTileService(IUserService userService, ISollalorBlobService sollalorBlobService, IGalleryImageService galleryImageService)
    {
        _userService = userService;
        _sollalorBlobService = sollalorBlobService;
        _galleryImageService = galleryImageService;
    }

    public async Task FillGalleryContent(GalleryContentViewModel gallery)
    {
        if (gallery is not null && gallery.IsContentLoaded == false)
        {
            // The flag is set before the await, so a second call while loading returns at once
            // instead of loading twice; if loading fails, the flag stays set and no retry happens.
            gallery.IsContentLoaded = true;
            gallery.Images = await GetGalleryImageBlobs(gallery);
        }
    }

    private async Task<ObservableCollection<string>> GetGalleryImageBlobs(GalleryContentViewModel gallery)
    {
        var images = new ObservableCollection<string>();
        var galleryImages = await _galleryImageService.GetGalleryImages(gallery);
        foreach (var image in galleryImages)
            images.Add(await _sollalorBlobService.GetImagePathFromBlobId(image.BlobId));
        return images;
    }

    public async Task<Shared.Database.Models.Gallery.Gallery> GetGalleryFromTile(Shared.Database.Models.Tile tile)
    {
        return new Shared.Database.Models.Gallery.Gallery(await GetGalleryFromDatabase(tile));
    }

    private async Task<GalleryEntity> GetGalleryFromDatabase(Shared.Database.Models.Tile tile)
    {
        var connection = await _userService.GetUserConnection();
        var galleryRepo = connection.SynchronizationEntityManager.RepositoryFor<GalleryEntity>();
        // Looks up the gallery by the tile's id through the entity repository rather than raw SQL.
        return await galleryRepo.FetchOne(x => x.TileId == tile.Id);
    }
}
