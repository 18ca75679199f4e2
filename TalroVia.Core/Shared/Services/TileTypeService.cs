/*
 * Reads tile type rows from the user's synchronization database and turns them into TileType
 * models. The stored name of each row is mapped to TileTypeEnum through a fixed string switch.
 * GetTileTypeForTile looks up a single row by ID and falls back to a placeholder, while
 * GetTileTypes converts every row.
 */
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Services.User;


namespace TalroVia.Core.Shared.Services;

public class TileTypeService(IUserService userService) : ITileTypeService
{
    /// <summary>
    /// The query filters on the ID, and only the first match is used.
    /// </summary>
    public async Task<TileType> GetTileTypeForTile(Guid tileTypeID)
    {
        var connection = await userService.GetUserConnection();
        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileTypeEntity>();
        var tileTypeEntities = await
            tileRepo
                .Query
                .Where(x => x.Id == tileTypeID)
                .Fetch();
        var tileType = tileTypeEntities.FirstOrDefault();
        // An unknown ID yields a placeholder named "NoType" with NotDeclareded and no Id set,
        // instead of null.
        if (tileType == null)
            return new TileType { Name = "NoType", type = TileTypeEnum.NotDeclareded };
        var type = new TileType
        {
            type = MapTileTypeToEnum(tileType.Name),
            Name = tileType.Name,
            Id = tileTypeID
        };
        return type;
    }

    public async Task<List<TileType>> GetTileTypes()
    {
        var connection = await userService.GetUserConnection();
        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileTypeEntity>();
        var tileTypes = await tileRepo.Query.Fetch();
        // Each entity keeps its own Id, and its type is derived from its Name.
        var types = tileTypes.ToList().ConvertAll(x => new TileType
        {
            type = MapTileTypeToEnum(x.Name),
            Name = x.Name,
            Id = x.Id
        });
        return types;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "Page", "side-panel" or null all fall through to
    /// NotDeclareded. Note that "references" maps to ReferencePage while "reference" maps to
    /// Reference.
    /// </summary>
    private static TileTypeEnum MapTileTypeToEnum(string? tileTypeName)
    {
        return tileTypeName switch
        {
            "page" => TileTypeEnum.Page,
            "system" => TileTypeEnum.System,
            "file" => TileTypeEnum.File,
            "benefits" => TileTypeEnum.Benefits,
            "details" => TileTypeEnum.Details,
            "side_panel" => TileTypeEnum.SidePanel,
            "popup" => TileTypeEnum.Popup,
            "url" => TileTypeEnum.Url,
            "about" => TileTypeEnum.About,
            "references" => TileTypeEnum.ReferencePage,
            "reference" => TileTypeEnum.Reference,
            "panelPage" => TileTypeEnum.PanelPage,
            "productLink" => TileTypeEnum.ProductLink,
            "categoryLink" => TileTypeEnum.CategoryLink,
            "pageLink" => TileTypeEnum.PageLink,
            "gallery" => TileTypeEnum.Gallery,
            _ => TileTypeEnum.NotDeclareded
        };
    }
}
