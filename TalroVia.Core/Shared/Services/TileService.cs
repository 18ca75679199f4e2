/*
 * Builds tile lists for pages from synchronized TileEntity records reached through the current
 * user's connection. Entities are selected by parent page, each becomes a Tile with its type
 * looked up through the tile-type service, and the view-model creator wraps them, receiving this
 * service to call back into. Product tiles then get a second pass that reads their child page and
 * copies a side-panel tile's text onto them. Separate lookups return plain Tile objects by id or
 * by language, API id and type.
 */
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Services.Pages.Tiles;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace TalroVia.Core.Shared.Services;

public class TileService : ITileService
{
    private readonly ITileTypeService _tileTypeService;
    private readonly IUserService _userService;
    private readonly ITileViewModelCreatorService _tileViewModelCreatorService;
    
    public TileService(ITileTypeService tileTypeService, IUserService userService, ITileViewModelCreatorService tileViewModelCreatorService)
    {
        _tileTypeService = tileTypeService;
        _userService = userService;
        _tileViewModelCreatorService = tileViewModelCreatorService;
    }
    
    /// <summary>
    /// Gets a list of tiles for a specific page by its unique identifier and parent element.
    /// </summary>
    /// <param name="pageId">Unique identify of the page.</param>
    /// <param name="parent">Parent element of a tile.</param>
    /// <returns>List of tiles.</returns>
    public async Task<ObservableCollection<ITile>> GetTilesForPage(Guid pageId, TileViewModelBase parent)
    {
        var tileEntities = await GetTileEntityById(pageId);
        var tiles = await ConvertTilesEntityToTiles(tileEntities); 
        var tileViewModels = await _tileViewModelCreatorService.ConvertTilesToViewModel(tiles, parent, this);
        // Runs only after view-model creation because it checks view-model types. Each product
        // tile costs one more query on its child page.
        await AddDescriptionToTileIfTileIsProductDetail(tileViewModels.ToList());
        return tileViewModels;
    }
    
    /// <summary>
    /// Returns the child page id of the tile with this id, or Guid.Empty when no such tile exists
    /// or its ChildPageId is null.
    /// </summary>
    private async Task<Guid> GetChildPageForTile(Guid id)
    {
        var connection = await _userService.GetUserConnection();

        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileEntity>();
        var childPage = await tileRepo.FetchOne(x => x.Id == id);
        
        return childPage?.ChildPageId ?? Guid.Empty;
    }
    
    /// <summary>
    /// Selects the tiles whose ParentPageId equals pageId. The as cast yields null if Fetch returns
    /// another collection type.
    /// </summary>
    private async Task<List<TileEntity>> GetTileEntityById(Guid pageId)
    {
        var connection = await _userService.GetUserConnection();

        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileEntity>();
        return await tileRepo.Query
            .Where(x => x.ParentPageId == pageId)
            .Fetch() as List<TileEntity>;
    }
    
    /// <summary>
    /// Converts entities one at a time, awaiting each tile-type lookup in turn, so the result keeps
    /// entity order. An empty input gives an empty list.
    /// </summary>
    private async Task<List<Tile>> ConvertTilesEntityToTiles(List<TileEntity> tileEntities)
    {
        var tiles = new List<Tile>();
        foreach (var tileEntity in tileEntities)
        {
            tiles.Add(await ConvertSingleTileEntityToTile(tileEntity));
        }
        return tiles;
    }
    
    /// <summary>
    /// Copies entity fields onto a new Tile and replaces TypeId with the fetched tile type.
    /// LanguageId is not carried over.
    /// </summary>
    private async Task<Tile> ConvertSingleTileEntityToTile(TileEntity tileEntity)
    {
        var tiletype = await _tileTypeService.GetTileTypeForTile(tileEntity.TypeId);
        
        return new Tile
        {
            Id = tileEntity.Id,
            Name = tileEntity.Name,
            ApiId = tileEntity.ApiId,
            ChildPageId = tileEntity.ChildPageId,
            FileId = tileEntity.FileId,
            Description = tileEntity.Description,
            ParentPageId = tileEntity.ParentPageId,
            TileType = tiletype,
            ImageId = tileEntity.ImageId,
            Url = tileEntity.Url
        };
    }

    /// <summary>
    /// Does nothing when parentTile or its ChildPageId is null, or the child query yields null.
    /// Otherwise it takes the first SidePanel tile of the child page. For example, with child tiles
    /// [Image, SidePanel named "Frames" described "Aluminium profiles"], Description becomes
    /// "Aluminium profiles" and SubHeadline becomes "Frames". Any later side-panel tiles are
    /// ignored.
    /// </summary>
    public async Task FillTileDescriptionAndSubheadlineBasedOnParentTile(ProductTileViewModel parentTile)
    {
        if (parentTile?.ChildPageId != null)
        {
            var childTileEntities = await GetAllChildTiles(parentTile.ChildPageId.Value);
            if (childTileEntities == null) return;
            var tiles = await ConvertTilesEntityToTiles(childTileEntities);
            var descriptionTile = tiles.Find(x => x.TileType.type == TileTypeEnum.SidePanel);
            // wenn es keine Beschreibung geben, oder leer ist, wird sie nicht befüllt
            if (descriptionTile != null && !string.IsNullOrEmpty(descriptionTile.Description))
            {
                parentTile.Description = descriptionTile.Description;
                parentTile.SubHeadline = descriptionTile.Name;
            }
        }
    }
    
    /// <summary>
    /// Runs the same query as GetTileEntityById, comparing the argument with ParentPageId, so
    /// callers pass a page id.
    /// </summary>
    private async Task<List<TileEntity>> GetAllChildTiles(Guid childTileId)
    {
        var connection = await _userService.GetUserConnection();

        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileEntity>();
        return await tileRepo.Query
            .Where(x => x.ParentPageId == childTileId)
            .Fetch() as List<TileEntity>;
    }
    
    /// <summary>
    /// Leaves tiles of other view-model types untouched and fills product tiles one after another.
    /// </summary>
    private async Task AddDescriptionToTileIfTileIsProductDetail(List<ITile> tile)
    {
        foreach (var tileItem in tile)
        {
            if (tileItem is ProductTileViewModel productTileView)
            {
                await FillTileDescriptionAndSubheadlineBasedOnParentTile(productTileView);
            }
        }
    }
    
    public async Task<List<Tile>> GetTileFromLangIdAndApiIdAndTileType(Guid languageId, int apiId, TileTypeEnum tileTypeEnum)
    {
        var connection = await _userService.GetUserConnection();
        var tileRepo = connection.SynchronizationEntityManager.RepositoryFor<TileEntity>();
        var tileTypes = await _tileTypeService.GetTileTypes();
        // Resolves the enum to the first matching tile-type record. Without a match it returns an
        // empty list before any tile query runs.
        var tileTypeEntity = tileTypes.FirstOrDefault(x => x.type == tileTypeEnum);
        if (tileTypeEntity == null) return new List<Tile>();

        var result = await tileRepo.Query
            .Where(x => x.LanguageId == languageId && x.ApiId == apiId && x.TypeId == tileTypeEntity.Id)
            .Fetch() as List<TileEntity>;

        // Is null when Fetch returns a collection that is not a List<TileEntity>. A match can
        // yield several tiles.
        if (result == null) return new List<Tile>();
            
        return await ConvertTilesEntityToTiles(result);
    }
    
    /// <summary>
    /// Returns null when no tile has this id, and otherwise the converted tile with its tile type.
    /// </summary>
    public async Task<Tile?> GetTileFromId(Guid tileId)
    {
        var connection = await _userService.GetUserConnection();
        var entity = await connection.SynchronizationEntityManager.RepositoryFor<TileEntity>().FetchOne(x => x.Id == tileId);
        if (entity == null) return null;
        return await ConvertSingleTileEntityToTile(entity);
    }
}
