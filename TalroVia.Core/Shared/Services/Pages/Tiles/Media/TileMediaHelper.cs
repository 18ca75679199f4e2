/*
 * Resolves blob ids stored on tile records into paths from the blob service. Image paths are
 * written onto a tile view model, while a file path is returned to the caller. Each method does
 * nothing, or returns an empty string, when the id is absent.
 */
using System.Reflection;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Contracts;
using Tile = TalroVia.Core.Shared.Database.Models.Tile;

namespace TalroVia.Core.Shared.Services.Pages.Tiles.Media;

public class TileMediaHelper
{
    private readonly ISollalorBlobService _sollalorBlobService;

    public TileMediaHelper(ISollalorBlobService sollalorBlobService)
    {
        _sollalorBlobService = sollalorBlobService ?? throw new ArgumentNullException(nameof(sollalorBlobService));
    }
    
    public async Task SetImageSourceToTileIfExists(Tile tile, TileViewModelBase tileViewModel)
    {
        // A null ImageId leaves the view model's current ImageSource unchanged rather than
        // clearing it.
        if (tile.ImageId != null)
        {
            tileViewModel.ImageSource = await _sollalorBlobService.GetImagePathFromBlobId(tile.ImageId.Value);
        }
    }
    
    public async Task SetBackgroundImageSourceToTileIfExists(Guid backgroundImageId, TileViewModelBase tileViewModel)
    {
        // Guid.Empty counts as no background, so the service is not called and
        // BackgroundImageSource keeps its value.
        if (backgroundImageId != Guid.Empty)
        {
            tileViewModel.BackgroundImageSource = await _sollalorBlobService.GetImagePathFromBlobId(backgroundImageId);
        }
    }

    public async Task<string> SetFileContentToTileIfExists(Tile tile)
    {
        if (tile.FileId != null)
        {
            return await _sollalorBlobService.GetImagePathFromBlobId(tile.FileId.Value);
        }

        return string.Empty;
    }
    
    private static string GetFullFilePathToProjectFile(Assembly assembly, string projectFilePath)
    {
        var path = assembly.Location;
        var pathParts = path.Split("\\").ToList();
        pathParts.RemoveAt(pathParts.Count - 1);
        pathParts.RemoveAt(pathParts.Count - 1);
        var folderPath = String.Join("/", pathParts);

        return folderPath + projectFilePath;
    }
}
